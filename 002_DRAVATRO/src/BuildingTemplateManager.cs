/*
 * Loads every BuildingTemplate asset under Resources/Data/BuildingTemplate once on Awake, then
 * hands out a random one that fits a requested size and threat level.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manager object that stored complex building object to test against.
/// </summary>
public class BuildingTemplateManager : DRAVATRO.Singleton<BuildingTemplateManager>
{
    private List<BuildingTemplate> m_BuildingTemplateList;

    /// <summary>
    /// Called when the instance awake.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        m_BuildingTemplateList = new List<BuildingTemplate>();
        BuildingTemplate[] data = Resources.LoadAll<BuildingTemplate>("Data/BuildingTemplate") as BuildingTemplate[];

        for (int index = 0; index < data.Length; index++)
        {
            m_BuildingTemplateList.Add(data[index]);
        }
    }

    /// <summary>
    /// Keeps templates whose width and height match exactly and whose threat range contains the
    /// level, both ends included; for example, level 5 fits a range of 0 to 5. Returns null when
    /// nothing fits or the list was never loaded.
    /// </summary>
    public BuildingTemplate GetBuildingTemplate(int Width, int Height, int i_evaluatedThreatLevel)
    {
        BuildingTemplate returnTemplate = null;
        List<BuildingTemplate> templateList = new List<BuildingTemplate>();

        if(m_BuildingTemplateList != null)
        {
            foreach (BuildingTemplate template in m_BuildingTemplateList)
            {
                if (template.Height == Height && template.Width == Width && i_evaluatedThreatLevel >= template.m_Threat_Start && i_evaluatedThreatLevel <= template.m_Threat_End)
                {
                    templateList.Add(template);
                }
            }
        }

        if(templateList.Count > 0)
        {
            // The integer overload of Random.Range excludes the upper bound, so every index from 0
            // to Count-1 can be chosen.
            int id = Random.Range(0, templateList.Count);
            returnTemplate = templateList[id];
        }
        return returnTemplate;
    }
}
