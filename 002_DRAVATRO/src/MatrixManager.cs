/*
 * Initializes the Matrix dongle API when the singleton wakes and keeps the object alive across
 * scene loads. At Start it reads the serial of the dongle chosen in Dongle and kills the process
 * on any error. OnDestroy releases the API and clears the init flag.
 */
using System.Diagnostics;
using MatrixDLLCSharp;

using UnityEngine;

public class MatrixManager : DRAVATRO.Singleton<MatrixManager>
{
    public enum MatrixError
    {
        MATRIX_NO_ERROR = 0,
        MATRIX_NOT_INITIALIZED,
        MATRIX_NO_DONGLE_FOUND,
        MATRIX_DONGLE_READ_ERROR
    }

    public enum MatrixDongle
    {
        None = 0,
        Blue = 48284,
        Yellow = 48296,
        Orange = 48297,
        Red = 48316,
        Blue_2 = 48355
    }

    public MatrixDongle Dongle;
    private bool mb_Init = false;
    public override void Awake()
    {
        base.Awake();
        mb_Init = false;
        int li_Result = MatrixWrapper.Init_MatrixAPI();
        if (li_Result < 0)
        {
            UnityEngine.Debug.Log("***** Failed to initialized MatrixAPI correctly");
        }
        else
        {
            mb_Init = true;
        }
        m_DontDestroyOnLoad = true;
        DontDestroyOnLoad(this);
    }

    public void Start()
    {
        int ei_Serial = 0;
        // Any result other than MATRIX_NO_ERROR, including a failed API init, ends the process at
        // once without going through the normal quit path.
        if (GetSerial(ref ei_Serial) != MatrixError.MATRIX_NO_ERROR)
        {
            Process.GetCurrentProcess().Kill();
        }
    }

    public override void OnDestroy()
    {
        MatrixWrapper.Release_MatrixAPI();
        mb_Init = false;
        base.OnDestroy();
    }

    public MatrixError GetSerial(ref int Serial)
    {
        Serial = -1;

        // With Dongle set to None the check passes and Serial stays -1.
        if (Dongle == MatrixDongle.None)
        {
            return MatrixError.MATRIX_NO_ERROR;
        }
        else
        {
            if (mb_Init == false)
            {
                return MatrixError.MATRIX_NOT_INITIALIZED;
            }

            short li_DeviceType = 85;

            short li_NumDevices = MatrixWrapper.Dongle_Count(li_DeviceType);

            if (li_NumDevices <= 0)
            {
                return MatrixError.MATRIX_NO_DONGLE_FOUND;
            }

            // The enum's integer value is passed as the first argument, together with the device
            // count and type; a negative result counts as a read error.
            Serial = MatrixWrapper.Dongle_ReadSerNr(((int)Dongle), li_NumDevices, li_DeviceType);

            if (Serial < 0)
            {
                return MatrixError.MATRIX_DONGLE_READ_ERROR;
            }
            return MatrixError.MATRIX_NO_ERROR;
        }
    }
}
