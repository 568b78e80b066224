/*
 * Runs the shared listener dispatch from Unity's FixedUpdate physics step.
 */
namespace GarleRex
{
    public class FixedUpdateDispatcher : AbstractUpdateDispatcher
    {
        private void FixedUpdate()
        {
            Dispatch();
        }
    }
}
