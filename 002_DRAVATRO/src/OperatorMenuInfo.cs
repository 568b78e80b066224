/*
 * Drives one row of the operator settings menu: a localized option label plus a value label that
 * shows a number, a thousands figure, a localized choice or a date. Awake finds both labels among
 * the children, and Setup fills them and records the owning OperatorPopup. OnLeft and OnRight step
 * the value with wraparound, after which SetValue rewrites the value label. A 0.2 cooldown,
 * counted down in Update, drops left and right presses that come too soon. Activate, Select and
 * Deselect recolor both labels red, green and white.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OperatorMenuInfo : MonoBehaviour, IPointerClickHandler {

	[Header("Infos")]	
	[DRAVATRO.Attribute.Enum(typeof(OperatorPopup.SETTINGS_TYPE))]
	public string	m_Type				  = null;
	[DRAVATRO.Attribute.Enum(typeof(LocID), true , "id_")]
	public string	m_LabelOptionLocID	  = null;
	/// <summary>
	/// Localization IDs indexed by the truncated current value. When the array is non-empty it
	/// overrides the numeric formats in SetValue; for example, a current value of 1.7 shows entry
	/// 1.
	/// </summary>
	[DRAVATRO.Attribute.Enum(typeof(LocID), true , "id_")]
	public string[] m_LocalizedValues	  = null;
	public ValueType m_ValueType = ValueType.Number;

    public float m_PropertyMaxLimit  = 1.0f;
    [Header("Property")]
	public float m_PropertyStep      = 0;
	public float m_PropertyMinLimit  = 0;
    /// <summary>
    /// Runtime value for all non-Date types, not saved with the object; increments keep it within
    /// min and max by wrapping around.
    /// </summary>
    [NonSerialized]
    public float m_CurrentValue       = 0;
    /// <summary>
    /// Value stepped by Date entries in place of m_CurrentValue.
    /// </summary>
    [NonSerialized]
    public int m_DateValue = 0;

    protected const string LABELOPTION  = "Labels_Option";
    private const string LABELVALUE     = "Labels_Value";

    /// <summary>
    /// Cooldown in seconds; while it is positive, OnLeft and OnRight return without acting.
    /// </summary>
    float m_DisableButtonTime = 0.0f;

	//////////////////////////////////////////////////////////////////////
	//*	Member Variables
  	protected	Text                      m_LabelOption       = null;
  	protected	Text                      m_LabelValue        = null;
	OperatorPopup					      m_Window			  = null;
	//////////////////////////////////////////////////////////////////////

	//////////////////////////////////////////////////////////////////////
	//* Awake
	protected virtual void Awake()
	{
        // transform.Find returns null when the child name is missing, and GetComponent would then
        // throw, so both children must exist under exactly these names.
        m_LabelOption	= transform.Find(LABELOPTION).GetComponent<Text>();
	    m_LabelValue 	= transform.Find(LABELVALUE).GetComponent<Text>();
	}

    private void Update()
    {
        if(m_DisableButtonTime > 0)
        {
            m_DisableButtonTime -= Time.unscaledDeltaTime;
        }
    }

    //////////////////////////////////////////////////////////////////////
	//*	Setup
	public virtual void Setup(OperatorPopup i_Window)
	{
        if (m_LabelOption != null)
        {
            // Only this branch assigns m_Window, so OnLeft and OnRight rely on Setup having found
            // the option label.
            m_LabelOption.text = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(m_LabelOptionLocID);
            UpdateValue();
            m_Window = i_Window;
        }
        else {
            Debug.Log("THIS SHOULD NOT BE NULL");
        }
    }
	
	//////////////////////////////////////////////////////////////////////
	//*	UpdateValue
	protected virtual void UpdateValue()
    {
        SetValue();
    }

	//////////////////////////////////////////////////////////////////////
	//*	OnPointerClick
	public virtual void OnPointerClick(PointerEventData i_EventData)
	{
		Activate();		
	}

	//////////////////////////////////////////////////////////////////////
	//*	Activate
	public virtual void Activate()
	{		
		m_LabelOption.color = Color.red;
		m_LabelValue.color 	= Color.red;		
	}

	//////////////////////////////////////////////////////////////////////
	//*	Select
	public virtual void Select()
	{		
		m_LabelOption.color = Color.green;
		m_LabelValue.color 	= Color.green;
	}

	//////////////////////////////////////////////////////////////////////
	//*	Deselect
	public virtual void Deselect()
	{		
		m_LabelOption.color = Color.white;
		m_LabelValue.color 	= Color.white;
	}

    //////////////////////////////////////////////////////////////////////
    //*	OnLeft
    public void OnLeft()
    {
        // A press while the cooldown is positive is dropped entirely, including the selection
        // change.
        if(m_DisableButtonTime > 0)
        {
            return;
        }
        // The row is selected in the window before its value changes, and the cooldown is rearmed
        // afterwards.
        m_Window.SelectWithGun(GetComponent<Selectable>());
        Decrement();
        m_DisableButtonTime = .2f;
    }

    //////////////////////////////////////////////////////////////////////
    //*	OnRight
    public void OnRight()
    {
        if (m_DisableButtonTime > 0)
        {
            return;
        }
        m_Window.SelectWithGun(GetComponent<Selectable>());
        Increment();
        m_DisableButtonTime = .2f;
    }

    //////////////////////////////////////////////////////////////////////
    //*	Increment
    public virtual void Increment()
	{		
		IncrementValueFloat();
	}

	//////////////////////////////////////////////////////////////////////
	//*	Decrement
	public virtual void Decrement()
	{		
		DecrementValueFloat();
	}

	//////////////////////////////////////////////////////////////////////
	//*	Increment
	void IncrementValueFloat()
	{
		//////////////////////////////////////////////////////
		//snap to closest position before an increment
		if(m_ValueType == ValueType.Date)
        {
            m_DateValue += (int)m_PropertyStep;
            m_DateValue = (Mathf.RoundToInt((m_DateValue) * 10)) / 10;
            // Wrap past the top: with min 1, max 31 and step 1, the value 31 becomes 32 and then
            // 1.
            if(m_DateValue > (int)m_PropertyMaxLimit)
            {
                m_DateValue = (int)m_PropertyMinLimit;
            }
    
        }
        else
        {
            // The zero check avoids an integer modulo by zero, which throws. A step below 1, such
            // as 0.5, also casts to 0 and skips snapping. A negative current value gives a
            // non-positive remainder and is not snapped.
            int step = (int)m_PropertyStep != 0 ? (int)m_CurrentValue % (int)m_PropertyStep : 0;

            if (step > 0)
            {
                // Snap down to a multiple of the step, then advance: current 7 with step 5 gives
                // 7-2=5 and then 10, while current 10 goes straight to 15.
                m_CurrentValue -= step;                
            }

            m_CurrentValue += m_PropertyStep;
            // Rounding to one decimal removes float drift; for example, 0.1 plus 0.2 shows 0.3
            // rather than 0.30000001.
            m_CurrentValue = (Mathf.Round((m_CurrentValue) * 10)) / 10;
            // Wrap past the top to the minimum: with min 0, max 100 and step 5, the value 100
            // becomes 105 and then 0.
            if (m_CurrentValue > m_PropertyMaxLimit)
            {
                m_CurrentValue = m_PropertyMinLimit;
            }
        }
		SetValue();		
	}

	//////////////////////////////////////////////////////////////////////
	//*	Decrement
	private void DecrementValueFloat()
	{
		//////////////////////////////////////////////////////
		//snap to closest position before a decrement
		if (m_ValueType == ValueType.Date)
        {
            m_DateValue -= (int)m_PropertyStep;
            m_DateValue = (Mathf.RoundToInt((m_DateValue) * 10)) / 10;
            // Wrap below the bottom to the maximum: with min 1 and max 31, the value 1 minus 1
            // gives 0, which is below min, so it becomes 31.
            if (m_DateValue < (int)m_PropertyMinLimit)
            {
                m_DateValue = (int)m_PropertyMaxLimit;
            }
        }
        else
        {
            int step = (int)m_PropertyStep != 0 ? (int)m_CurrentValue % (int)m_PropertyStep : 0;

            if (step > 0)
            {
                m_CurrentValue += (int)m_PropertyStep - step;
            }

            // From an exact multiple the remainder is 0: current 10 with step 5 becomes 5. With
            // min 0, the value 0 becomes -5 and wraps to max.
            m_CurrentValue -= m_PropertyStep;
            m_CurrentValue = (Mathf.Round((m_CurrentValue) * 10)) / 10;
            if (m_CurrentValue < m_PropertyMinLimit)
            {
                m_CurrentValue = m_PropertyMaxLimit;
            }
        }
		SetValue();
	}

	//////////////////////////////////////////////////////////////////////
	//*	SetValue
	void SetValue()
	{
        // Branch order decides the format: Date comes first, then any localized values, then
        // Unclamp and HighNumber, with the clamped number as the fallback.
        if(m_ValueType == ValueType.Date)
        {
            // The Date label always shows OperatorMenu's last reset year, month and day, joined
            // with slashes.
            String year = DRAVATRO.Singleton<OperatorMenu>.Instance.LastResetYear.ToString();
            String month = DRAVATRO.Singleton<OperatorMenu>.Instance.LastResetMonth.ToString();
            String day = DRAVATRO.Singleton<OperatorMenu>.Instance.LastResetDay.ToString();

            m_LabelValue.text = year + "/" + month + "/" + day;
        }
		else if(m_LocalizedValues.Length > 0)
		{
			string locString = GetLocalizedString();
			// An out-of-range index or a NONE entry leaves the label's previous text in place.
			if(!string.IsNullOrEmpty(locString))
			{
                if(locString != LocID.NONE.ToString())
                {
                    m_LabelValue.text = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(locString);
                }
			}
		}
		else if(m_ValueType == ValueType.Unclamp)
		{
			m_LabelValue.text 			= m_CurrentValue.ToString();
		}
        else if (m_ValueType == ValueType.HighNumber)
        {
            // Only the displayed value is clamped, and the stored value is untouched; 25000 shows
            // as 25K and 2500 as 2.5K.
            m_LabelValue.text = (Mathf.Clamp(m_CurrentValue,m_PropertyMinLimit,m_PropertyMaxLimit) / 1000).ToString() + "K";
        }
        else
		{
			m_LabelValue.text 			= Mathf.Clamp(m_CurrentValue,m_PropertyMinLimit,m_PropertyMaxLimit).ToString();
		}		
	}

    //////////////////////////////////////////////////////////////////////
    string GetLocalizedString()
	{
		// The bounds check runs before the cast, and the float is truncated: with three entries,
		// 2.9 reads index 2, while 3.0 is out of range and gives an empty string.
		if(m_CurrentValue >= 0 && m_CurrentValue < m_LocalizedValues.Length)
		{
			return m_LocalizedValues[(int)m_CurrentValue];
		}
		return string.Empty;
	}   
   
/// <summary>
/// Selects the stepping and display path. Date steps m_DateValue, and the other types step
/// m_CurrentValue. Unclamp shows the raw value, HighNumber shows thousands with a K, and Number
/// shows the clamped value.
/// </summary>
public enum ValueType
{
    Number,
    Date,
    Unclamp,
	HighNumber
};
   

}
