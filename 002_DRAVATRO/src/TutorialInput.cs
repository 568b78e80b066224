/*
 * Monster inputs a tutorial can force or unlock (BaseTutorial.ForceInput / UnlockInput, read by
 * MonsterControl); None forces and unlocks nothing.
 */
public enum TutorialInput
{
    None = 0,
    Attack,
    Jump,
    HorizontalLeft,
    HorizontalRight,
    VerticalUp,
    VerticalDown,
}
