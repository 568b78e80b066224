/*
 * Tutorial steps run by TutorialManager; None means no tutorial is running, and EnterGame starts
 * the sequence at Intro.
 */
public enum TutorialState
{
    None = 0,
    Intro,
}
