/*
 * Player actions passed to the running tutorial through TutorialManager.ActionProgress; None is
 * the state before any action.
 */
public enum TutorialAction
{
    None = 0,
}
