/*
 * Adds slot parsing to the shared JsonParserHelper for building records. GetSlots turns the
 * record's "slots" node into an array, and GetRequire fills each slot's requirement map.
 */
using GameDataModel;
using LitJson;
using UnityEngine;

public class BuildingJsonParserHelper : JsonParserHelper
{
    public BuildingJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }

    public Slots[] GetSlots()
    {
        // The array is sized by the key count, so "slots" must be a JSON object. Its entries are
        // then read by position with [i] in key order, not by key name.
        Slots[] slots = new Slots[this.dataToSearch["slots"].Keys.Count];
        

        for (int i = 0; i < this.dataToSearch["slots"].Keys.Count; i++)
        {
            slots[i] = new Slots();
            slots[i].Status = int.Parse(this.dataToSearch["slots"][i]["status"].ToString());
            slots[i].Require = GetRequire(i);
        }



        return slots;
    }

    private DictInt_Int GetRequire(int slotNumber)
    {
        DictInt_Int require = new DictInt_Int();


        JsonData data = this.dataToSearch["slots"][slotNumber]["req"];



        // A slot with an empty "req" gets an empty map, never null.
        if (data.Count == 0)
        {
            return require;
        }


        foreach (var item in this.dataToSearch["slots"][slotNumber]["req"].Keys)
        {
            try
            {
                // A pair whose key or value isn't integer text is logged and skipped, and the
                // slot's other pairs are still added. For example, {"26":"3","x":"1"} yields a map
                // holding only 26 to 3.
                require.Add(int.Parse(item), int.Parse(this.dataToSearch["slots"][slotNumber]["req"][item].ToString()));
            }
          catch
            {
                Debug.LogError("Not correct data");
            }

        }
     

       
        return require;
    }
}
