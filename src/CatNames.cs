/*
 * Loads the NameBank text resource into three static lists and builds random cat and city names
 * from them. Each line is trimmed. FirstNames, SecondNames and CityNames header lines switch the
 * target list, blank lines are skipped, and lines before any header go to first names. The lists
 * are filled only in Start, so the static methods depend on an instance having started; each Start
 * appends again.
 */
using System.Collections.Generic;
using UnityEngine;

public class CatNames : MonoBehaviour
{
    TextAsset namesText;

    string[] m_names;

    public static List<string> catFirstName = new List<string>();
    public static List<string> catSecondName = new List<string>();
    public static List<string> cityNames = new List<string>();

    // Use this for initialization
    void Start()
    {
        namesText = Resources.Load("NameBank") as TextAsset;
        m_names = namesText.text.Split('\n');

        int index = 0;

        for (int i = 0; i < m_names.Length; ++i)
        {
            m_names[i] = m_names[i].Trim();

            if (m_names[i] == "FirstNames")
            {
                index = 0;
            }
            else if (m_names[i] == "SecondNames")
            {
                index = 1;
            }
            else if (m_names[i] == "CityNames")
            {
                index = 2;
            }
            else if (m_names[i] != string.Empty)
            {
                if (index == 0)
                    catFirstName.Add(m_names[i]);
                else if(index == 1)
                    catSecondName.Add(m_names[i]);
                else if (index == 2)
                    cityNames.Add(m_names[i]);
            }
        }
       
    }

    /// <summary>
    /// An empty list makes Random.Range(0, 0) return 0, and indexing the empty list then throws.
    /// </summary>
    public static string NewName()
    {
        return catFirstName[Random.Range(0, catFirstName.Count)] + " " + catSecondName[Random.Range(0, catSecondName.Count)];
    }

    public static string NewName(string surname1, string surname2)
    {
        // The integer Random.Range excludes its maximum, so this yields 0 or 1, choosing one of
        // the two surnames with equal odds.
        int randomNum = Random.Range(0, 2);
        if (randomNum == 0)
        {
            return catFirstName[Random.Range(0, catFirstName.Count)] + " " + surname1;
        }
        else
        {
            return catFirstName[Random.Range(0, catFirstName.Count)] + " " + surname2;
        }
    }

    public static string NewCity()
    {
        return cityNames[Random.Range(0, cityNames.Count)];
    }
}
