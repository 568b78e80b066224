/*
 * Bundles a module's id with its load, save and reset callbacks. SaveGameManager keys its registry
 * by this id, uses it as the save file name, and calls the callbacks when it reads, writes or
 * resets that module.
 */
using System.IO;

namespace DRAVATRO.SaveGame
{
    public class RegisteredGameData
    {
        public delegate void Load(BinaryReader i_Reader);
        public delegate void Save(BinaryWriter i_Writer);
        public delegate void Reset();

        public string   managerId;
        public Load     m_Load;
        public Save     m_Save;
        public Reset    m_Reset;

        // -----------------------------------------------------------------------
        public RegisteredGameData(string i_id, Load i_load, Save i_save, Reset i_reset)
        {
            managerId = i_id;
            m_Load = i_load;
            m_Save = i_save;
            m_Reset = i_reset;
        }
    }
}
