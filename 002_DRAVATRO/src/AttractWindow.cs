/*
 * Values of the operator setting WorldSelection (which attract window leads into the game), stored
 * as an int in the operator menu save; OperatorMenu.IsWorldSelection is true for the stored value 1.
 */
namespace DRAVATRO
{
    public enum AttractWindow
    {
        WORLD_SELECT_ENABLED = 1,
    }
}
