/*
 * Implements a placed explosive unit that damages nearby resources. A click outside a friend's
 * world runs ShowTargets, which gathers unblocked Resource units from a square of grid cells
 * around the unit into _resourcesToDestroy, tints them red and opens the hand tool. Disposing the
 * hand runs HideTargets, which restores their color and empties the list. When the hand calls
 * TakeHand for this unit, the BlowUp coroutine spends the configured capacity as damage points
 * across the gathered resources, starts their damage coroutines, plays staggered effects and
 * clears the list. The fade tween then calls Destroy to remove the unit.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class TNT : Unit, IHandCaller
{
    /// <summary>
    /// Radius in grid cells. ShowTargets scans from position minus radius to position plus radius
    /// inclusive, so a radius of 1 covers a 3x3 block.
    /// </summary>
    [SerializeField]
    int _explosionRadius;
    /// <summary>
    /// Item sid handed to the hand tool when the unit is clicked.
    /// </summary>
    [SerializeField]
    string _handItemSid;

    /// <summary>
    /// Resources marked by ShowTargets; BlowUp reads this list, and both BlowUp and HideTargets
    /// empty it.
    /// </summary>
    List<Unit> _resourcesToDestroy;
    /// <summary>
    /// This unit's storage config entry, kept so BlowUp can read capacity again.
    /// </summary>
    JsonData _unitInfo;

    public override void Start()
    {
        base.Start();

        _resourcesToDestroy = new List<Unit>();
        _unitInfo = GameData.instance.jsonData["storage"][sid];
        // capacity is the total number of damage points BlowUp may hand out.
        capacity = Int32.Parse(_unitInfo["capacity"].ToString());
        type = _unitInfo["type"].ToString().ToLower();

        // Units not placed from the shop show the bomb notification here; AfterPurchase shows it
        // as well.
        if (!replace.fromShop)
            CreateNotification("bomb");
    }

    public override void AfterPurchase()
    {
        if (WorldManager.instance.IsTreasureIslandWorld)
            PowderController.instance.UpdateCounterLabel();

        CreateNotification("bomb");
    }

    public override void Clicked()
    {
        // Guests in a friend's world cannot arm the bomb.
        if (WorldManager.instance.IsFriendWorld)
            return;

        ShowTargets();
        Hand.instance.CreateHand(this, _handItemSid);
    }

    public IEnumerator BlowUp()
    {
        HideNotification();
        GetComponent<Collider>().enabled = false;
        ParticleManager.instance.GenerateParticle(ParticleType.PowderExplosion,
                                                  transform, new Vector3(0f, 0f),5,
                                                  new Vector3(0f, 0f));
        // A 0.3 second fade to transparent white; iTween sends the "Destroy" message on
        // completion, which runs this class's Destroy.
        iTween.ColorTo(gameObject, iTween.Hash("color", new Color(1, 1, 1, 0),"time", 0.3f,"oncomplete", "Destroy"));

        if (_resourcesToDestroy.Count > 0)
        {
            // Restores the full damage budget from config before spending it.
            capacity = Int32.Parse(_unitInfo["capacity"].ToString());
            int TEMPORARY_X;
            TEMPORARY_X = 300;
            // Round-robin spending: each pass gives one point to every non-null resource that
            // still has capacity and is not being handled, until the budget is gone. TEMPORARY_X
            // caps this at 300 passes, so the loop ends even when no resource can take a point.
            // Example: budget 5 and two eligible resources gives damage 3 and 2.
            while (capacity > 0 && TEMPORARY_X > 0)
            {
                TEMPORARY_X--;

                foreach (var unit in _resourcesToDestroy.Where(resource => resource != null))
                {
                    // The cast is non-null because ShowTargets only adds Resource units.
                    if (unit.capacity > 0 && !(unit as Resource).IsHandling)
                    {
                        (unit as Resource).damage++;

                        capacity--;

                        // Leaving the foreach lets the while condition end the outer loop.
                        if (capacity <= 0)
                            break;
                    }
                }
            }

            // Damage is applied only after every point is assigned, through each resource's own
            // coroutine.
            foreach (var unit in _resourcesToDestroy.Where(resource => resource != null))
                unit.StartCoroutine((unit as Resource).MakeDamage());

            // Effects are spread over about one second: with 4 targets an effect plays every 0.25
            // seconds at a randomly picked target, so one target may get several effects and
            // another none.
            var time = 1f / _resourcesToDestroy.Count;
            for (int i = 0; i < _resourcesToDestroy.Count;)
            {
                var random = UnityEngine.Random.Range(0, _resourcesToDestroy.Count);
                if (_resourcesToDestroy[random] != null)
                {
                    ParticleManager.instance.GenerateParticle(ParticleType.ExplosionStarSmoke,
                                                              _resourcesToDestroy[random].transform,
                                                              new Vector3(0f, 0f), 5,
                                                              new Vector3(0f, 0f));
                }                    
                else i++;

                yield return new WaitForSeconds(time);
                i++;
            }
        }
        _resourcesToDestroy.Clear();
    }

    /// <summary>
    /// Called by the fade tween. Removes the unit from the grid data, frees its cells, and destroys
    /// the parent GameObject after a two-second delay.
    /// </summary>
    void Destroy()
    {
        replace.DeleteUnit();
        replace.FreeAfterDelete();
        Destroy(transform.parent.gameObject, 2f);
    }

    void ShowTargets()
    {
        // HideTargets removes this handler again when it runs.
        Hand.OnDisposeHand += HideTargets;
        var mainGrid = replace.unitIsland;
        var pos = replace.positionInGrid;
        var islandCells = mainGrid.cells;
        var islandRows = mainGrid.rows;

        // The scan window is clamped to the grid, with exclusive upper bounds; cells bounds x and
        // rows bounds y. Example: position (1,5), radius 2, 10x10 grid gives x 0..3 and y 3..7.
        int minMax = (int) pos.x - _explosionRadius;
        int minMaxY = (int) pos.y - _explosionRadius;
        if (minMax < 0)
            minMax = 0;
        if (minMaxY < 0)
            minMaxY = 0;
        
        int maxX = (int) pos.x + _explosionRadius + 1;
        int maxY = (int) pos.y + _explosionRadius + 1;
        
        if (maxX > islandCells)
            maxX = islandCells;
        if (maxY > islandRows)
            maxY = islandRows;
   
        for (int x = minMax; x < maxX; x++)
        {
            for (int y = minMaxY;  y < maxY; y++)
            {
                var checkCell = mainGrid.grid[x, y].obj;

                // Only Resource units whose placement is not blocked are taken; the Contains check
                // keeps a resource found in more than one cell from being added twice.
                foreach (var resourceUnit in checkCell.Where(unit => unit is Resource 
                                            && !unit.replace.isBlocked).Where(resourceUnit => 
                                            !_resourcesToDestroy.Contains(resourceUnit)))
                    _resourcesToDestroy.Add(resourceUnit);
            }
        }

        foreach (var resource in _resourcesToDestroy.Where(resource => resource != null))
        {
            var resourceSprite = resource.GetComponent<SpriteRenderer>();

            if (resourceSprite != null)
                resource.GetComponent<SpriteRenderer>().color = Color.red;
        }
    }

    public void HideTargets()
    {
        Hand.OnDisposeHand -= HideTargets;

        foreach (var resource in _resourcesToDestroy.Where(resource => resource != null))
        {
            var resourceSprite = resource.GetComponent<SpriteRenderer>();
            if (resourceSprite != null)
                resourceSprite.color = Color.white;
        }
        // Because the list is emptied here, BlowUp damages targets only when it runs before the
        // hand is disposed.
        _resourcesToDestroy.Clear();
    }

    public void TakeHand(int inSid)
    {
        // The hand may serve other units; only a hand called by this unit detonates it.
        if (Hand.instance.calledUnit != gameObject)
            return;

        StartCoroutine(BlowUp());
    }

    public int GetSid { get; private set; }
}
