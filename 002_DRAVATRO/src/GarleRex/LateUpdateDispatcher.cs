/*
 * Runs the shared listener dispatch from Unity's LateUpdate, after every Update.
 */
namespace GarleRex
{ 
    public class LateUpdateDispatcher : AbstractUpdateDispatcher
    {
        private void LateUpdate()
        {
            Dispatch();
        }
    }
}
