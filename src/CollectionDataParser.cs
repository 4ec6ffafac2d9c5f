/*
 * Builds a CollectionData for each enabled record of type "Collection" in the shared table, and
 * attaches the IDs of the "Material" records that point at it. FormMaterialCol scans the whole
 * table once before the main loop and builds a map from collection ID to member material IDs. The
 * loop then looks each collection up in that map. As in the other parsers, a helper validates the
 * table first and a new helper is made per record for field reads.
 */
using GameDataModel;
using LitJson;
using System.Collections.Generic;

public class CollectionDataParser
{
    private JsonData collectionJsonData;

    public CollectionDataParser(JsonData jsonData)
    {
        this.collectionJsonData = jsonData;
    }

    public CollectionDataCollection GetCollectionData()
    {
        CollectionDataCollection data = new CollectionDataCollection();
        CollectionJsonParserHelper jsonParserHelper = new CollectionJsonParserHelper(collectionJsonData);

        // An invalid table returns null instead of an empty collection.
        if (jsonParserHelper.isDataValid(collectionJsonData) == false)
        {
            return null;
        }

        Dictionary<int, List<int>> matCol = FormMaterialCol();

        foreach (var item in collectionJsonData.Keys)
        {
            JsonData jd = collectionJsonData[item];
            jsonParserHelper = new CollectionJsonParserHelper(jd);

            // Text comparison accepts both 1 and "1". "type" is read only for enabled records.
            bool isAvalable = jd["enabled"].ToString() == "1" ? true : false;

            if (!isAvalable || jd["type"].ToString() != "Collection")
            {
                continue;
            }

            // A collection that no material points at gets a fresh empty list, so Materials is
            // never null on parsed objects.
            CollectionData dataObject = new CollectionData
            {
                ID = int.Parse(item),
                Description = jsonParserHelper.GetStringFromJson("description"),
                Preview = jsonParserHelper.GetStringFromJson("preview"),
                Reward = jsonParserHelper.GetDictIntFromJson("reward"),
                Title = jsonParserHelper.GetStringFromJson("title"),
                Visible = jsonParserHelper.GetIntFromJson("visible"),    
                Materials = matCol.ContainsKey(int.Parse(item)) ? matCol[int.Parse(item)] : new List<int>()
            };


            data.Add(int.Parse(item), dataObject);
        }
        return data;
    }

    /// <summary>
    /// сформировать коллекцию-компонентов 
    /// где ключ - ид коллекции, а значение - лист ид компонентов
    /// </summary>
    /// <returns></returns>
    private Dictionary<int, List<int>> FormMaterialCol()
    {
        Dictionary<int, List<int>> collection = new Dictionary<int, List<int>>();

        // Materials are gathered whatever their "enabled" flag, and IDs are appended in the
        // table's key order. For example, materials 301 and 302 that both have "collection":"205"
        // give 205 mapped to [301, 302].
        foreach (var item in collectionJsonData.Keys)
        {
          
            // Every record of any type needs a "type" key. "collection" is read only for
            // materials, and an empty value leaves that material out. A non-numeric collection
            // value makes int.Parse throw.
            if(collectionJsonData[item]["type"].ToString() == "Material" && !string.IsNullOrEmpty(collectionJsonData[item]["collection"].ToString()))
            {
                if(collection.ContainsKey(int.Parse(collectionJsonData[item]["collection"].ToString())))
                {
                    if(collection[int.Parse(collectionJsonData[item]["collection"].ToString())] == null)
                    {
                        collection[int.Parse(collectionJsonData[item]["collection"].ToString())] = new List<int>();
                    }
                    collection[int.Parse(collectionJsonData[item]["collection"].ToString())].Add(int.Parse(item));
                }
                else
                {
                    // The first material for a collection creates its list, and later materials
                    // take the branch above.
                    collection.Add(int.Parse(collectionJsonData[item]["collection"].ToString()), new List<int>());
                    collection[int.Parse(collectionJsonData[item]["collection"].ToString())].Add(int.Parse(item));
                }
            }
          

        }
        return collection;
    }

}
