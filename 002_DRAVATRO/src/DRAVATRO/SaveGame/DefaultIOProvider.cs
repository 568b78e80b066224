/*
 * Stores each save on local disk as the default IO_Provider, which SaveGameManager creates in
 * Awake. Every path joins the persistent directory, SaveGameManager's save folder, an id and an
 * extension, so that singleton must exist before any call. Bytes pass through
 * DataTransform.Decrypt on read and DataTransform.Encrypt on write. Each failure is logged and
 * becomes a null stream or a plain return, which the manager's MD5 checks and backup fallback then
 * handle.
 */
using System;
using System.IO;

using UnityEngine;

using DRAVATRO;

namespace DRAVATRO.SaveGame
{
    public class DefaultIOProvider : IO_Provider
    {
        /// <summary>
        /// Priority 100 sets where this provider sits in IO_Provider's ascending list, and each new
        /// instance adds another entry to it.
        /// </summary>
        public DefaultIOProvider()
            : base("default", 100)
        {
       }

        protected override MemoryStream Read(string ao_ID, string ao_Extention)
        {
 	        MemoryStream    returnStream = null;
	        Stream          inputStream  = null;
 
            string sSavePath = ApplicationManager.GetApplicationPersistentDirectory() +
                Singleton<SaveGameManager>.Instance.m_SaveGameFolder
                + "/" + ao_ID + ao_Extention;

            // try to open file
            try
            {
                // FileMode.Open throws when the file is absent, as on a first run. The null return
                // then makes GetStream try the next provider and lets the manager fall back to the
                // backup.
                inputStream = new FileStream(sSavePath, FileMode.Open);
            }
            catch
            {
                Debug.LogWarning("WARNING : SaveGameManager_ReadData : " + sSavePath + " doesn't exist! or first time save");
                return null;
            }

            try
            {
                returnStream = new MemoryStream();
                DataTransform.Decrypt(inputStream, returnStream);
     		}
            catch (Exception e)
            {
                Debug.Log(e.Message);
                // The input file is closed here because this early return skips the close below.
                inputStream.Close();
                return null;
            }

            if (inputStream != null)
            {
                inputStream.Close();
            }

            return returnStream;
        }

        protected override void Write(string ao_ID, string ao_Extention, MemoryStream ao_Output)
        {
            string sSavePath = ApplicationManager.GetApplicationPersistentDirectory() +
                Singleton<SaveGameManager>.Instance.m_SaveGameFolder
                + "/" + ao_ID + ao_Extention;

            FileStream outputStream = null;

            try
            {
                outputStream = new FileStream(sSavePath, FileMode.Create);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                return;
            }

            try
            {
                // reset pos at beggining and write
                ao_Output.Seek(0, SeekOrigin.Begin);
                // WriteStream hands this same stream object to every provider in turn, so the
                // rewind above is needed before encrypting.
                DataTransform.Encrypt(ao_Output, outputStream);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                return;
            }
            finally
            {
                // This also runs on the failure return, so the file handle is released either way.
                outputStream.Close();
            }
        }

        protected override void Write_Start()
        {
 	        // place holder for singal start of mass writting
        }

        protected override void Write_End()
        {
 	        // place holder for singal end of mass writting
        }


        /// <summary>
        /// The provider's own extension is not used here. The source always takes the save
        /// extension and the destination the backup extension, so MoveFile(id, id) turns id.svg
        /// into id.bkg with the default extensions.
        /// </summary>
        protected override bool Move(string i_Source, string i_Destination)
        {
            string sSavePathSource      = ApplicationManager.GetApplicationPersistentDirectory() + 
                Singleton<SaveGameManager>.Instance.m_SaveGameFolder
                + "/" + i_Source + Singleton<SaveGameManager>.Instance.m_SaveFileExtension;

            string sSavePathDestination = ApplicationManager.GetApplicationPersistentDirectory() +
                Singleton<SaveGameManager>.Instance.m_SaveGameFolder
                + "/" + i_Destination + Singleton<SaveGameManager>.Instance.m_BackupFileExtension;

            try
            {
                if (!File.Exists(sSavePathSource))
                {
                    // Returning false lets MoveFile try the next provider.
                    return false;
                }

                if (File.Exists(sSavePathDestination))
                {
                    // File.Move fails when the destination exists, so the old backup is deleted
                    // first.
                    File.Delete(sSavePathDestination);
                }

                File.Move(sSavePathSource, sSavePathDestination);
            }
            catch (Exception e)
            {
                Debug.Log("DefaultIOProvider Move ERROR : "+e.Message);
                return false;
            }
            return true;
        }
    }
}
