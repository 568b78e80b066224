/*
 * Keeps one static, priority-ordered list of storage providers and routes every save read, write,
 * move and mass-write signal through it. Subclasses register simply by calling the protected
 * constructor and override the virtual hooks. Where a base hook is not overridden, its fixed
 * return decides whether the chain continues. Reads stop at the first provider that returns data,
 * writes go to every provider, and moves stop at the first success.
 */
using System.Collections.Generic;
using System.IO;

using UnityEngine;

namespace DRAVATRO.SaveGame
{
    public class IO_Provider
    {
        // object Registration Utilities
        protected IO_Provider(string ao_Name, int ai_Priority)
        {
            // initialize provider list
            if (ms_ProviderList == null)
            {
                // The list is created by the first provider that is built. Every static method
                // checks it for null and does nothing before then.
                ms_ProviderList = new List<IO_Provider>();
            }

            // store provider info
            m_Name = ao_Name;
            m_Priority = ai_Priority;

            bool b_Inserted = false;
            // A new provider goes before the first one with a strictly larger priority, so lower
            // numbers come first and equal priorities keep their creation order. With [50, 100], a
            // new 75 lands at index 1 and a new 100 goes after the existing 100.
            for (int n_provider = 0; n_provider < ms_ProviderList.Count; n_provider++)
            {
                if (ms_ProviderList[n_provider].m_Priority > ai_Priority)
                {
                    ms_ProviderList.Insert(n_provider, this);
                    b_Inserted = true;
                    break;
                }
            }

            if (!b_Inserted)
            {
                ms_ProviderList.Add(this);
            }
        }

        protected virtual MemoryStream Read(string ao_ID, string ao_Extention)
        {
            // Null means there is no data here, so GetStream moves on to the next provider.
            return null;
        }

        protected virtual void Write(string ao_ID, string ao_Extention, MemoryStream ao_Output)
        {

        }

        protected virtual void Write_Start()
        {
            // place holder for singal start of mass writting
        }

        protected virtual void Write_End()
        {
            // place holder for singal end of mass writting
        }

        protected virtual bool HasEmptyData(string ao_ID)
        {
            return false;
        }
        
        protected virtual bool Move(string i_Source, string i_Destination)
        {
            // The base reports success, so a subclass that does not override Move ends MoveFile's
            // loop before any later provider is tried.
            return true;
        }

        // Static Members =========================================================
        // -----------------------------------------------------------------------
        public static MemoryStream GetStream(string ao_ID, string ao_Extention)
        {
            MemoryStream returnBuffer = null;

            if (ms_ProviderList != null)
            {
                for (int n_provider = 0; n_provider < ms_ProviderList.Count; n_provider++)
                {
                    returnBuffer = ms_ProviderList[n_provider].Read(ao_ID, ao_Extention);

                    if (returnBuffer != null)
                    {
                        break;
                    }

                    // A provider that returns no stream but reports HasEmptyData ends the search.
                    // Lower-priority providers are then skipped, and the null makes
                    // SaveGameManager fall back to the backup and then reset.
                    if (ms_ProviderList[n_provider].HasEmptyData(ao_ID))
                    {
                        Debug.Log("IO Provider '" + ms_ProviderList[n_provider].m_Name + "' was used to load empty data: file will be resetted.");
                        break;
                    }
                }
            }

            return returnBuffer;
        }

        // -----------------------------------------------------------------------
        public static void WriteStream(string ao_ID, string ao_Extention, MemoryStream ao_Output)
        {
            if (ms_ProviderList != null)
            {
                for (int n_provider = 0; n_provider < ms_ProviderList.Count; n_provider++)
                {
                    // Every provider receives the same stream object, so each one must rewind it
                    // itself, as DefaultIOProvider does.
                    ms_ProviderList[n_provider].Write(ao_ID, ao_Extention, ao_Output);
                }
            }
        }

        // -----------------------------------------------------------------------
        public static bool MoveFile(string i_Source, string i_Destination)
        {
            if (ms_ProviderList != null)
            {
                for (int n_provider = 0; n_provider < ms_ProviderList.Count; n_provider++)
                {
                    if (ms_ProviderList[n_provider].Move(i_Source, i_Destination))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        // -----------------------------------------------------------------------
        public static void SignalMassWrite(bool ab_Start)
        {
            if (ms_ProviderList != null)
            {
                for (int n_provider = 0; n_provider < ms_ProviderList.Count; n_provider++)
                {
                    if (ab_Start)
                    {
                        ms_ProviderList[n_provider].Write_Start();
                    }
                    else
                    {
                        ms_ProviderList[n_provider].Write_End();
                    }
                }
            }
        }

        // Private members========================================================
        private static List<IO_Provider> ms_ProviderList;

        private string                  m_Name;
        private int                     m_Priority;
    }
}
