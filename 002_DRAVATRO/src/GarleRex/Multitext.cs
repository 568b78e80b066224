/*
 * Mirrors one string into several UI Text fields: Awake shrinks every field to zero scale, and
 * setting Text stores the value and writes it to each field.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarleRex
{
    public class Multitext : MonoBehaviour
    {
        [SerializeField]
        private Text[] m_Fields;

        private string m_Text;

        public string Text
        {
            get { return m_Text; }
            set { m_Fields.ForEach(SetFieldText, m_Text = value); }
        }

        private void Awake()
        {
            for (int i = 0; i < m_Fields.Length; i++)
            {
                m_Fields[i].transform.localScale = Vector3.zero;
            }
        }
        
        private void SetFieldText(Text i_Field, string i_Text)
        {
            i_Field.text = i_Text;
        }
    }
}
