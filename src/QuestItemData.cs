/*
 * Holds a finish value, a dictionary of int pairs and a level. The dictionary is stored by
 * reference, not copied. The two-argument constructor leaves level at zero.
 */
using System.Collections.Generic;

public class QuestItemData
{
    public int finish;
    public  Dictionary<int, int> missionAndCount;
    
    public int level;

    public QuestItemData(int finish, Dictionary<int, int> missionAndCount)
    {
        this.finish = finish;
        this.missionAndCount = missionAndCount;
    }
    
    public QuestItemData(int finish, Dictionary<int, int> missionAndCount, int level)
    {
        this.finish = finish;
        this.missionAndCount = missionAndCount;

        this.level = level;
    }
}
