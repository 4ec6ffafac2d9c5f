/*
 * Highlights resources through a swappable state object that chooses the material. Awake publishes
 * the component as the static Instance and installs a SimpleRState. HighlightSingle turns a
 * resource's highlight on, waits the given seconds, then turns it off.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceHighlight : MonoBehaviour
{
    public Material GeneralLight;
    public Material SingleLight;
    public Material Transparancy;
    /// <summary>
    /// Set in Awake, so it is null before any instance has woken; a later instance overwrites it.
    /// </summary>
    public static ResourceHighlight Instance { get; private set; }

    private RState rstate;

    private void Awake()
    {
        Instance = this;
        rstate = new SimpleRState(this);
    }

    public void HighlightSingle(Resource resource, float time)
    {
        // The coroutine runs on the resource itself, so it stops when that resource's object is
        // destroyed or deactivated.
        resource.StartCoroutine(highlight_time(resource, time));
    }

    private System.Collections.IEnumerator highlight_time(Resource res, float time)
    {
        // Passing true makes the state use SingleLight.
        rstate.HighlightSingle(true, res);
        yield return new WaitForSeconds(time);
        // Turned off directly on the resource, not through rstate.
        res.Highlight(false);
    }

    private void handleQuestComp(object sender, QuestEventArgs e)
    {
        // The handler removes itself first, so each subscription runs it only once.
        QuestManager.instance.QuestCompleteEvent -= handleQuestComp;
        rstate = new SimpleRState(this);
    }

    abstract class RState
    {
        protected string Name { get; set; }

        public abstract void HighlightSingle(bool light, Resource resource);
    }

    class SimpleRState : RState
    {
        private readonly ResourceHighlight rhigh;

        public SimpleRState(ResourceHighlight res_high)
        {
            this.rhigh = res_high;
            this.Name = "Simple";
        }

        public override void HighlightSingle(bool light, Resource resource)
        {
            // The highlight is always switched on; the flag only chooses between SingleLight and
            // GeneralLight.
            resource.Highlight(true, light ? rhigh.SingleLight : rhigh.GeneralLight);
        }

        protected void highlightArray(IEnumerator<Unit> list, bool light)
        {
            while (list.MoveNext())
            {
                // Units that are not Resources are skipped.
                Resource r = list.Current as Resource;
                if (r != null)
                    r.Highlight(light, rhigh.GeneralLight);
            }
        }
    }
}
