#if UNITY_EDITOR
using UnityEditor;
#endif
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using DRAVATRO.ApplicationSetting;

namespace DRAVATRO
{
    public class ApplicationSettings // Here we cant use the fact that it is a singleton, because it would also need to be initialized containing persistent data
    {
        public const string m_ApplicationSettingsFilename = "ApplicationSettings";

        static BundleInfo   ms_BundleInfo = null;
        static bool         ms_Initiated = false;
        static string[]     ms_GenericPlatformNameList = new string[]
        {
            "Editor",
            "iOS",
            "AppleTV",
            "Android",
            "Arcade",
            "WebGL",
        };

        private sealed class BundleInfoBinder : SerializationBinder
        {
            public override Type BindToType( string i_AssemblyName, string i_TypeName )
            {
                if( i_TypeName == typeof( BundleInfo ).FullName )
                {
                    return typeof( BundleInfo );
                }

                throw new SerializationException( "Unexpected type in application settings: " + i_TypeName );
            }
        }

        public ApplicationSettings()
        {
            // Nop. Not a singleton. And yet still useful as a static class
        }
        
        private static void Init()
        {
            if( ms_Initiated )
            {
                return;
            }

            if( ms_BundleInfo == null ) // You never know, maybe we load/unload thanks to Preload?
            {
                ms_BundleInfo = new BundleInfo();
            }

            // Load Settings data from Resources/ folder
            TextAsset ApplicationSettingsTA = (TextAsset)Resources.Load( m_ApplicationSettingsFilename );

            if( ApplicationSettingsTA != null && ApplicationSettingsTA.bytes != null && ApplicationSettingsTA.bytes.Length > 0 )
            {
                // Get the byte array and put it in memory and ask the Deserializer to construct the object
                MemoryStream Stream = new MemoryStream( ApplicationSettingsTA.bytes );
                BinaryFormatter Formatter = new BinaryFormatter();
                Formatter.Binder = new BundleInfoBinder();

                try
                {
                    ms_BundleInfo = (BundleInfo)Formatter.Deserialize( Stream );
                }
                catch( Exception e )
                {
                    Debug.LogError( "ERROR: Critical error: failed to deserialize the Application settings resource: " + e.Message );
                }
                finally
                {
                    Stream.Close();
                }
            }
            else
            {
                Debug.LogError( "ERROR: Critical error: Application settings resource is missing or is empty!" );
            }

            Resources.UnloadAsset( ApplicationSettingsTA );

            ms_Initiated = true;
        }

        public static string GetBundleName() // Called manually
        {
            Init();

            return ms_BundleInfo.m_BundleName;
        }

        public static string GetBundleID() // Called manually
        {
            Init();

            return ms_BundleInfo.m_BundleID;
        }

        public static string GetProjectNumber()
        {
            Init();

            return ms_BundleInfo.m_ProjectNumber;
        }

        // Called manually
        public static Platform GetPlatform()
        {
            Init();

            return ms_BundleInfo.m_Platform;
        }

        // Called manually
        public static string GetGenericPlatformName()
        {
            Init();

            return ms_GenericPlatformNameList[ (int)ms_BundleInfo.m_Platform ];
        }

        // Called manually
        public static PlatformType GetPlatformType()
        {
            Init();

            return ms_BundleInfo.m_PlatformType;
        }

        // Called manually
        public static string GetMarketID()
        {
            Init();

            return ms_BundleInfo.m_MarketID;
        }

        // Called manually
        public static string GetVersion()
        {
            Init();

            return ms_BundleInfo.m_Version;
        }

        // Called manually
        public static string GetBuildVersion()
        {
            Init();

            return ms_BundleInfo.m_BuildVersion;
        }

        // Called manually
        public static string GetSVNVersion()
        {
            Init();

            return ms_BundleInfo.m_SVNVersion;
        }

        // Called manually
        public static int GetTargetFrameRate()
        {
            Init();

            return ms_BundleInfo.m_TargetFrameRate;
        }

        // Called manually
        public static string GetCustomURL()
        {
            Init();

            return ms_BundleInfo.m_CustomURL;
        }

        // Called manually
        public static string GetMainServerURL()
        {
            Init();

            return ms_BundleInfo.m_MainServerURL;
        }
    }
}
