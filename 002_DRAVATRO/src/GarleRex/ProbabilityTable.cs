/*
 * Weighted random selection over a list of items. TotalWeight sums the enabled weights, and
 * FindBySeed walks the list, subtracting each enabled weight from the seed until it runs out.
 * Random draws the seed uniformly over the total, and the factory methods build items from plain
 * weight arrays.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GarleRex
{
    [System.Serializable]
    public class ProbabilityItem
    {
        [SerializeField]
        private int m_Id;
        
        [SerializeField]
        private float m_Weight;
        
        [SerializeField]
        private bool m_Enabled = true;
        
        public ProbabilityItem(int i_Id, float i_Weight)
        {
            m_Id = i_Id;
            m_Weight = i_Weight;
        }

        public int Id
        { 
            get { return m_Id;  }
            set { m_Id = value; }
        }
        
        public float Weight
        { 
            // Negative stored weights count as zero in every total and selection.
            get { return Mathf.Max(m_Weight, 0); }
            set { m_Weight = value;              }
        }
        
        public bool Enabled
        { 
            get { return m_Enabled;  }
            set { m_Enabled = value; }
        }
    }
    
    [System.Serializable]
    public class ProbabilityTable : List<ProbabilityItem>
    {
        public float TotalWeight
        {
            get
            {
                float l_Weight = 0;
                for (int i = 0, length = Count; i < length; i++)
                {
                    ProbabilityItem l_Item = this[i];
                    if (!l_Item.Enabled) continue;
            
                    l_Weight += l_Item.Weight;
                }
            
                return l_Weight;
            }
        }
        
        public ProbabilityItem Random()
        {
            return FindBySeed(UnityEngine.Random.Range(Mathf.Epsilon, TotalWeight));
        }
        
        public ProbabilityItem FindBySeed(float i_Seed)
        {
            // The seed is kept at least Epsilon, so a leading zero-weight item cannot satisfy the
            // test below.
            i_Seed = Mathf.Clamp(i_Seed, Mathf.Epsilon, TotalWeight);
            for (int i = 0, length = Count; i < length; i++)
            {
                ProbabilityItem l_Item = this[i];
                if (!l_Item.Enabled) continue;
            
                // With weights 1 and 3 and a seed of 2.5: 2.5-1=1.5 stays positive, and 1.5-3=-1.5
                // selects the second item; zero-weight items never end the walk.
                if ((i_Seed -= l_Item.Weight) <= 0)
                {
                    return l_Item;
                }
            }
            
            // Reached, for example, when no item is enabled.
            return null;
        }

        public static ProbabilityTable Create(List<float> i_Weights)
        {
            ProbabilityTable l_Table = new ProbabilityTable();
            i_Weights.ForEach(AddItemToTable, l_Table);
            return l_Table;
        }
        
        public static ProbabilityTable CreateTable(float[] i_Weights)
        {
            ProbabilityTable l_Table = new ProbabilityTable();
            i_Weights.ForEach(AddItemToTable, l_Table);
            return l_Table;
        }
        
        /// <summary>
        /// Id is the int that ForEach passes alongside each weight.
        /// </summary>
        private static void AddItemToTable(float i_Weight, int i_Id, ProbabilityTable i_Table)
        {
            i_Table.Add(new ProbabilityItem(i_Id, i_Weight));
        }
    }
}
