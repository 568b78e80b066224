/*
 * Nests the achievement type enum; its explicit values skip 1.
 */
using UnityEngine;

public class AchievementTypeID
{
    public enum ID : int
    {
        NONE = 0,
        Type_01 = 2,
        Type_02 = 3,
    }
}
