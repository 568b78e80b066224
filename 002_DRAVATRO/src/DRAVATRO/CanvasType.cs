/*
 * The UI canvases. WindowManager creates one window root per name, in this order, and gives each
 * the camera depth at the same index of its m_CanvasDepth list.
 */
namespace DRAVATRO
{
    public enum CanvasType
    {
        BASE = 0,
        HUD = 1,
    }
}
