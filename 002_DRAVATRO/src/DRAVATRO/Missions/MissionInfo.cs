/*
 * Holds one mission's progress and saves it in a fixed binary layout. UpdateValue adds to or
 * replaces the current value, then tests it against m_FinalFalue with the comparison that
 * m_OBJECTIVE selects from m_CMP. Once unlocked, a mission stays unlocked until Reset. ForceUnlock
 * takes from m_UnlockValue a value that meets the objective and passes it through UpdateValue.
 * ReadBinary and WriteBinary must keep the same field order.
 */
namespace DRAVATRO.Missions
{
    using DRAVATRO.Serialization;
    using System;
    using System.IO;

    [Serializable]
    public class MissionInfo : IDravatroSerializable
    {
        public bool m_Unlocked;
        public bool m_Delete;
        /// <summary>
        /// When true, UpdateValue adds each value to m_CurrentValue; otherwise it overwrites it.
        /// </summary>
        public bool m_Incremantal;
        public int m_Index;
        public bool m_InUsed;
        public float m_InitialValue;
        public float m_CurrentValue;
        public int m_Reward;
        public MissionTypeID.ID m_Type;
        public MissionTierID.ID m_Tier;
        /// <summary>
        /// Indexed by (int)m_OBJECTIVE, so entries must follow the enum order MORE, LESS, EQUAL,
        /// EQUAL_LESS, EQUAL_MORE. Each named method's two-float overload is chosen by the
        /// delegate's signature.
        /// </summary>
        private static Comparation[] m_CMP = new Comparation[] { new Comparation(MissionInfo.MORE), new Comparation(MissionInfo.LESS), new Comparation(MissionInfo.EQUAL), new Comparation(MissionInfo.EQUAL_LESS), new Comparation(MissionInfo.EQUAL_MORE) };
        /// <summary>
        /// Not serialized, so it comes back as true after loading.
        /// </summary>
        public bool m_Foldout = true;
        public string m_Name = string.Empty;
        public string m_Description = string.Empty;
        public float m_FinalFalue = 1f;
        public OBJECTIVE m_OBJECTIVE = OBJECTIVE.EQUAL;
        /// <summary>
        /// Same index order as m_CMP. Each entry uses the one-float overload and returns a value
        /// derived from the final value.
        /// </summary>
        private static Unlock[] m_UnlockValue = new Unlock[] { new Unlock(MissionInfo.MORE), new Unlock(MissionInfo.LESS), new Unlock(MissionInfo.EQUAL), new Unlock(MissionInfo.EQUAL_LESS), new Unlock(MissionInfo.EQUAL_MORE) };

        public MissionInfo()
        {
        }

        /// <summary>
        /// Copies every field of the source, so the copy's progress changes independently of it.
        /// </summary>
        public MissionInfo(MissionInfo ao_SourceInfo)
        {
            this.m_Unlocked = ao_SourceInfo.m_Unlocked;
            this.m_Delete = ao_SourceInfo.m_Delete;
            this.m_Incremantal = ao_SourceInfo.m_Incremantal;
            this.m_Index = ao_SourceInfo.m_Index;
            this.m_InUsed = ao_SourceInfo.m_InUsed;
            this.m_Foldout = ao_SourceInfo.m_Foldout;
            this.m_Name = ao_SourceInfo.m_Name;
            this.m_Description = ao_SourceInfo.m_Description;
            this.m_InitialValue = ao_SourceInfo.m_InitialValue;
            this.m_FinalFalue = ao_SourceInfo.m_FinalFalue;
            this.m_CurrentValue = ao_SourceInfo.m_CurrentValue;
            this.m_Reward = ao_SourceInfo.m_Reward;
            this.m_OBJECTIVE = ao_SourceInfo.m_OBJECTIVE;
            this.m_Type = ao_SourceInfo.m_Type;
            this.m_Tier = ao_SourceInfo.m_Tier;
        }

        private static bool EQUAL(float a, float b)
        {
            return (a == b);
        }

        private static bool EQUAL_LESS(float a, float b)
        {
            return (a <= b);
        }

        private static bool EQUAL_MORE(float a, float b)
        {
            return (a >= b);
        }

        private static float EQUAL(float i_FinalValue)
        {
            return i_FinalValue;
        }

        private static float EQUAL_LESS(float i_FinalValue)
        {
            return i_FinalValue;
        }

        private static float EQUAL_MORE(float i_FinalValue)
        {
            return i_FinalValue;
        }

        public void ForceUnlock()
        {
            // Example: objective MORE with final value 10 passes 11, LESS passes 9, and the EQUAL
            // variants pass 10. A mission that is already unlocked is left unchanged.
            bool incremental = this.m_Incremantal;
            this.m_Incremantal = false;
            this.UpdateValue(m_UnlockValue[(int) this.m_OBJECTIVE](this.m_FinalFalue));
            this.m_Incremantal = incremental;
        }

        private static bool LESS(float a, float b)
        {
            return (a < b);
        }

        private static float LESS(float i_FinalValue)
        {
            return (i_FinalValue - 1f);
        }

        private static bool MORE(float a, float b)
        {
            return (a > b);
        }

        private static float MORE(float i_FinalValue)
        {
            return (i_FinalValue + 1f);
        }

        /// <summary>
        /// Reads fields in the order WriteBinary writes them. The three enums are stored as ints
        /// and share enumValue. A stored objective outside 0 to 4 is cast unchecked, and the table
        /// lookup in UpdateValue would then throw.
        /// </summary>
        public DRAVATRO.Serialization.IDravatroSerializable ReadBinary(BinaryReader aInput)
        {
            int enumValue = 0;
            DravatroSerializer<bool>.Read(aInput, ref this.m_Unlocked);
            DravatroSerializer<bool>.Read(aInput, ref this.m_Delete);
            DravatroSerializer<bool>.Read(aInput, ref this.m_Incremantal);
            DravatroSerializer<bool>.Read(aInput, ref this.m_InUsed);
            DravatroSerializer<int>.Read(aInput, ref this.m_Index);
            DravatroSerializer<string>.Read(aInput, ref this.m_Name);
            DravatroSerializer<string>.Read(aInput, ref this.m_Description);
            DravatroSerializer<float>.Read(aInput, ref this.m_InitialValue);
            DravatroSerializer<float>.Read(aInput, ref this.m_FinalFalue);
            DravatroSerializer<float>.Read(aInput, ref this.m_CurrentValue);
            DravatroSerializer<int>.Read(aInput, ref this.m_Reward);
            DravatroSerializer<int>.Read(aInput, ref enumValue);
            this.m_OBJECTIVE = (OBJECTIVE) enumValue;
            DravatroSerializer<int>.Read(aInput, ref enumValue);
            this.m_Type = (MissionTypeID.ID) enumValue;
            DravatroSerializer<int>.Read(aInput, ref enumValue);
            this.m_Tier = (MissionTierID.ID) enumValue;
            return this;
        }

        /// <summary>
        /// Leaves m_Incremantal, m_Reward and the other settings unchanged.
        /// </summary>
        public void Reset()
        {
            this.m_Unlocked = false;
            this.m_CurrentValue = this.m_InitialValue;
        }

        /// <summary>
        /// Returns true at once for an unlocked mission without touching its value. Example:
        /// incremental, current 3, value 2, final 5, objective EQUAL_MORE gives 5, and 5 &gt;= 5
        /// unlocks it.
        /// </summary>
        public bool UpdateValue(float i_Value)
        {
            if (this.m_Unlocked)
            {
                return true;
            }
            this.m_CurrentValue = this.m_Incremantal ? (this.m_CurrentValue + i_Value) : i_Value;
            this.m_Unlocked = m_CMP[(int) this.m_OBJECTIVE](this.m_CurrentValue, this.m_FinalFalue);
            return this.m_Unlocked;
        }

        /// <summary>
        /// m_Foldout is not written. This field order defines the save format, so ReadBinary must
        /// read fields in the same order.
        /// </summary>
        public void WriteBinary(BinaryWriter aOutput)
        {
            DravatroSerializer<bool>.Write(aOutput, this.m_Unlocked);
            DravatroSerializer<bool>.Write(aOutput, this.m_Delete);
            DravatroSerializer<bool>.Write(aOutput, this.m_Incremantal);
            DravatroSerializer<bool>.Write(aOutput, this.m_InUsed);
            DravatroSerializer<int>.Write(aOutput, this.m_Index);
            DravatroSerializer<string>.Write(aOutput, this.m_Name);
            DravatroSerializer<string>.Write(aOutput, this.m_Description);
            DravatroSerializer<float>.Write(aOutput, this.m_InitialValue);
            DravatroSerializer<float>.Write(aOutput, this.m_FinalFalue);
            DravatroSerializer<float>.Write(aOutput, this.m_CurrentValue);
            DravatroSerializer<int>.Write(aOutput, this.m_Reward);
            DravatroSerializer<int>.Write(aOutput, (int) this.m_OBJECTIVE);
            DravatroSerializer<int>.Write(aOutput, (int) this.m_Type);
            DravatroSerializer<int>.Write(aOutput, (int) this.m_Tier);
        }

        private float Progression
        {
            get
            {
                return ((this.m_CurrentValue - this.m_InitialValue) / this.m_FinalFalue);
            }
        }

        private delegate bool Comparation(float a, float b);

        private delegate float Unlock(float i_FinalValue);

        public enum OBJECTIVE
        {
            MORE,
            LESS,
            EQUAL,
            EQUAL_LESS,
            EQUAL_MORE
        }
    }
}
