/*
 * Pairs a friend id with its data and orders such pairs for the friends panel.
 */
using System.Collections.Generic;

public class NeighborData {
    private readonly string id;
    private readonly InGameFriendData data;

    public NeighborData(string id, InGameFriendData data)
    {
        this.id = id;
        this.data = data;
    }

    public string Id {
        get { return id; }
    }

    public InGameFriendData Data {
        get { return data; }
    }
}

public class NeighborSort : IComparer<NeighborData>
{
    public int Compare(NeighborData data1, NeighborData data2)
    {
        int result = 0;

        // The entry with id "1" sorts ahead of all others. The rest go by level, highest first,
        // and equal levels compare as zero.
        if (data1.Id == "1")
        {
            return data2.Id == "1" ? 0 : -1;
        }
        if (data2.Id == "1")
        {
            return 1;
        }
        if (data1.Data.level > data2.Data.level)
        {
            result = -1;
        }
        else if (data1.Data.level < data2.Data.level)
        {
            result = 1;
        }

        return result;
    }


}
