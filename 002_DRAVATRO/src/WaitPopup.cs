/*
 * A window with no behaviour beyond what BaseWindow provides.
 */
using UnityEngine;
using DRAVATRO;

public class WaitPopup : BaseWindow
{
}
