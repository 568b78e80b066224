/*
 * Draws one collapsible box per enemy type in the given EnemyData and edits its fields in place
 * through BaseDrawer, with buttons to append a default entry or delete one. Each box's foldout
 * state is keyed by its list index, so after a deletion the open states stay with positions rather
 * than with entries.
 */
using UnityEngine;

public static class EnemyDataDrawer
{
	public static void DrawEnemyDataContent(EnemyData i_EnemyData)
	{
		// A deleted entry is removed after the loop, so this pass draws every box its layout pass
		// measured.
		int l_DeleteID = -1;

		for (int i = 0; i < i_EnemyData.m_EnemyTypeList.Count; i++)
		{
			GUILayout.BeginVertical("box");

			if (DrawEnemyStatsBox(i_EnemyData, i_EnemyData.m_EnemyTypeList[i], i))
				l_DeleteID = i;

			GUILayout.EndVertical();
		}

		if (l_DeleteID >= 0)
			i_EnemyData.m_EnemyTypeList.RemoveAt(l_DeleteID);

		if (GUILayout.Button("Add Enemy Type"))
		{
			i_EnemyData.m_EnemyTypeList.Add(new EnemyData.EnemyType());
		}
	}

	static bool DrawEnemyStatsBox(EnemyData i_EnemyData, EnemyData.EnemyType i_EnemyType, int i_ID)
	{
		bool l_Delete = false;

		GUILayout.BeginHorizontal();

		bool value = BaseDrawer.DrawSectionButton("EnemyDataSection_", "Enemy Type: " + i_EnemyType.m_EnemyType.ToString(), i_ID.ToString());
		// The delete button is offered only while the box is collapsed.
		if (!value)
		{
			if (GUILayout.Button("X", GUILayout.Width(25)))
			{
				l_Delete = true;
			}
		}

		GUILayout.EndHorizontal();


		if (value)
		{
			DrawEnemyBox(i_EnemyType);
		}
		return l_Delete;
	}

	static void DrawEnemyBox(EnemyData.EnemyType i_EnemyType)
	{
		BaseDrawer.DrawLabel("TYPE");

		DrawEnemyType("Enemy Type:", ref i_EnemyType.m_EnemyType);

		BaseDrawer.DrawLabel("ENEMY VALUE");

		BaseDrawer.DrawIntValue("hit Point:", ref i_EnemyType.m_HP);
		BaseDrawer.DrawFloatValue("Fire Delay:", ref i_EnemyType.m_FireDelay);
		BaseDrawer.DrawFloatValue("Fire Cooldown:", ref i_EnemyType.m_FireCooldown);
		BaseDrawer.DrawIntValue("Burst:", ref i_EnemyType.m_Burst);
		BaseDrawer.DrawFloatValue("Range:", ref i_EnemyType.m_Range);
		BaseDrawer.DrawFloatValue("Speed:", ref i_EnemyType.m_Speed);

        // Fall speed is shown only for parachutists; other types keep whatever value they already
        // hold.
        if(i_EnemyType.m_EnemyType == Destructible.DestructibleType.Parachutist)
        {
            BaseDrawer.DrawFloatValue("Fall Speed:", ref i_EnemyType.m_FallSpeed);
        }
        BaseDrawer.DrawFloatValue("Miss chance:", ref i_EnemyType.m_MissChance);

        BaseDrawer.DrawLabel("PROJECTILE VALUE");

		BaseDrawer.DrawFloatValue("Speed:", ref i_EnemyType.m_ProjectileSpeed);
		BaseDrawer.DrawFloatValue("Damage:", ref i_EnemyType.m_ProjectileDamage);
	}

	static void DrawEnemyType(string i_Text, ref Destructible.DestructibleType i_Type)
	{
		// The type is shown as text only; no control here can change it.
		GUILayout.Label(i_Text + i_Type.ToString() + " Cannot modify this out of editor!!!");
	}
}
