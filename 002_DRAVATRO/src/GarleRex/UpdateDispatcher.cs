/*
 * Runs the shared listener dispatch from Unity's per-frame Update message.
 */
namespace GarleRex
{
    public class UpdateDispatcher : AbstractUpdateDispatcher
    {
        private void Update()
        {
            Dispatch();
        }
    }
}
