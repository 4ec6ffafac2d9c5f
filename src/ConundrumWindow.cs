/*
 * Builds and runs one level of the conundrum puzzle. OpenWindow spawns a ConundrumItem slot per
 * level item, reading which slots are already solved from the bit mask in ConundrumDTO.Capacity.
 * It also spawns a ConundrumDDItem tile per Position entry, enabled only when the material is in
 * Stock and not yet used. Slots and tiles call back through GetItemAroundPostion, OnCorrect and
 * OnIncorrect. Solving every slot marks the level complete and closes the window a second later,
 * while closing early packs the solved slots back into capacity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConundrumWindow : Window
{
    [SerializeField]
    private float radius = 1f;
    [SerializeField]
    private GameObject ConundrumItemPrefab;
    [SerializeField]
    private GameObject ConundrumItemDDPrefab;
    [SerializeField]
    private GameObject gridDrag;
    [SerializeField]
    private GameObject helpExit;

    private ConundrumDTO conundrumDTO;
    private List<ConundrumItem> items;
    private List<ConundrumDDItem> dDItems;
    private bool needCalculateCapacity = false;

    private void Awake()
    {
        // helpExit's x position follows the screen aspect: 16:9 (about 1.78) gives 520.6, 16:10
        // (1.6) gives 474, and 4:3 (about 1.33) gives 365.6.
        if (UICamera.mainCamera.aspect >= 1.7)
        {
            helpExit.transform.localPosition = new Vector3(520.6f, 310);
        }
        else if (UICamera.mainCamera.aspect >= 1.6)
        {
            helpExit.transform.localPosition = new Vector3(474f, 310);
        }
        else
        {
            helpExit.transform.localPosition = new Vector3(365.6f, 310);
        }
    }

    public void OnHelpButton()
    {
        WindowManager.instance.AddWindowToQueue<PuzzleHelpWindow>(WindowPriority.OverOtherWindows, null);
    }

    private void InitializeText()
    {
        
    }

    public ConundrumItem GetItemAroundPostion(Vector2 pos)
    {
        // Returns the first slot, in list order, that lies within radius of pos in x and y and is
        // not yet Correct. Solved slots therefore never receive previews or drops.
        foreach (ConundrumItem item in items)
        {
            Vector3 itemPos = item.transform.position;
            if (Vector2.Distance(pos, new Vector2(itemPos.x, itemPos.y)) < radius && item.State != ConundrumItemState.Correct)
            {
                return item;
            }
        }

        return null;
    }

    public void OnCorrect(string sid)
    {
        // Disables every tile with the placed sid, since that material now sits in its slot.
        foreach(ConundrumDDItem i in dDItems)
        {
            if (i.Sid == sid)
            {
                i.SwitchState(false);
            }
        }

        if (this.CheckAllCorrect())
        {
            this.CloseWithDelay(1f);
        }
    }

    private bool CheckAllCorrect()
    {
        // An empty item list counts as all correct. Otherwise every slot must be Correct and still
        // have its material in Stock.
        bool result = true;
        foreach (ConundrumItem item in this.items)
        {
            if (item.State != ConundrumItemState.Correct || !Stock.instance.CheckMaterial(int.Parse(item.Sid)))
            {
                result = false;
                break;
            }
        }
        return result;
    }

    private IEnumerator CloseWindow(float time)
    {
        yield return new WaitForSeconds(time);
        this.CloseWindow();
    }

    public void OnIncorrect(string sid)
    {
        foreach (ConundrumDDItem i in dDItems)
        {
            // A wrong drop disables tiles of that sid only once Stock has none of the material
            // left.
            if (i.Sid == sid && !Stock.instance.CheckMaterial(int.Parse(sid)))
            {
                i.SwitchState(false);
            }
        }
    }

    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id, contentParams);

        needCalculateCapacity = true;
        InitializeText();

        this.items = new List<ConundrumItem>();

        this.conundrumDTO = contentParams["ConundrumDTO"] as ConundrumDTO;
        // Capacity is a bit mask of solved slots, where bit j set marks slot j Correct. For
        // example, Capacity 5 (binary 101) solves slots 0 and 2. bits has 32 entries, so a level
        // holds at most 32 items, and Imprints needs one entry per item.
        int[] bits = this.ToBits(this.conundrumDTO.Capacity);
        ConundrumLevelDTO levelDto = this.conundrumDTO.Levels[this.conundrumDTO.Level];

        for (int j = 0; j < levelDto.Items.Count; j++)
        {
            GameObject newItem = NGUITools.AddChild(this.grid, this.ConundrumItemPrefab);
            ConundrumItem cItem = newItem.GetComponent<ConundrumItem>();

            ConundrumItemState state = levelDto.Imprints[j] == 0 ? ConundrumItemState.Question : ConundrumItemState.Silhouette;

            if (bits[j] == 1)
            {
                state = ConundrumItemState.Correct;
            }

            cItem.Init(state: state, sid: levelDto.Items[j].ToString());
            this.objectsToClear.Add(newItem);

            this.items.Add(cItem);
        }

        dDItems = new List<ConundrumDDItem>();

        for (int j=0; j < levelDto.Position.Count; j++)
        {
            GameObject newItem = NGUITools.AddChild(this.gridDrag, this.ConundrumItemDDPrefab);
            ConundrumDDItem cItem = newItem.GetComponent<ConundrumDDItem>();

            bool inStock = Stock.instance.CheckMaterial(levelDto.Position[j]);

            // A material counts as in use when a Correct slot already holds its sid.
            bool inUse = false;
            foreach(var sItem in this.items)
            {
                if (int.Parse(sItem.Sid) == levelDto.Position[j] && sItem.State == ConundrumItemState.Correct)
                {
                    inUse = true;
                    break;
                }
            }

            cItem.Init(sid: levelDto.Position[j].ToString(), state: inStock && !inUse);

            this.objectsToClear.Add(newItem);

            this.dDItems.Add(cItem);    
        }

        var uigrid = this.grid.GetComponent<UIGrid>();
        uigrid.Reposition();

        var griddrag = this.gridDrag.GetComponent<UIGrid>();
        griddrag.Reposition();

        // A level that is already fully solved on opening completes and closes after the same
        // one-second delay.
        if (CheckAllCorrect())
        {
            this.CloseWithDelay(1f);
        }
    }

    private void CloseWithDelay(float t)
    {
        this.conundrumDTO.conundrum.LevelComplete();
        // Clearing the flag makes the later CloseWindow consume materials instead of saving
        // capacity.
        this.needCalculateCapacity = false;
        base.StartCoroutine(this.CloseWindow(t));
    }

    private int[] ToBits(int i)
    {
        // A BitArray built from one int yields 32 bits, lowest first, so bits[0] is the least
        // significant bit.
        var bitArray = new System.Collections.BitArray(new[] { i });
        int[] bits = bitArray.Cast<bool>().Select(bit => bit ? 1 : 0).ToArray();
        return bits;
    }

    private int ToNumeral(BitArray binary)
    {
        if (binary == null)
        {
            throw new ArgumentNullException("binary");
        }

        if (binary.Length > 32)
        {
            throw new ArgumentException("must be at most 32 bits long");
        }

        var result = new int[1];
        binary.CopyTo(result, 0);
        return result[0];
    }

    private void CalculateCapacity()
    {
        // Reverses ToBits: slot i sets bit i, so Correct slots 0 and 2 give 5. bitsMassive has 32
        // entries, so more than 32 items cannot be stored.
        var bitsMassive = new bool[32];
        for (int i = 0; i < this.items.Count; i++)
        {
            bitsMassive[i] = this.items[i].State == ConundrumItemState.Correct;
        }

        var bitArray = new System.Collections.BitArray(bitsMassive);
        conundrumDTO.conundrum.capacity = ToNumeral(bitArray);
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        // Closing before completion saves progress into capacity. After completion, one unit of
        // each slot's material is taken from Stock instead. In both cases the spawned slots and
        // tiles are then cleared.
        if (this.needCalculateCapacity)
        {
            this.CalculateCapacity();
        }
        else
        {
            foreach (ConundrumItem item in this.items)
            {
                Stock.instance.Take(int.Parse(item.Sid), 1);
            }
        }

        this.ClearObjects();
        base.CloseWindow(CascadeClose);
    }
}
