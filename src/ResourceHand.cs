/*
 * Shows a temporary resource bubble: a sprite, its shadow, and a "capacity/max" label with a
 * shadow label. Initialization fills it in and starts a two-second countdown. FixedUpdate counts
 * that down and calls MouseUp when it expires, which runs the base Cloud behaviour and then moves
 * the bubble to (100,100,100).
 */
using UnityEngine;

public class ResourceHand : Cloud
    {
        public GameObject calledUnit;
        public int replaceID;
        private int needSid;
        private int needCount;
        private bool canPlant;
        public SpriteRenderer spriteShadow;
        public SpriteRenderer background;
        public TextMesh text;
        public TextMesh textShadow;
        private float showTime;

        /// <summary>
        /// The override is empty, so Cloud's own Start never runs for this bubble.
        /// </summary>
        protected override void Start()
        {
        }

        /// <summary>
        /// The sprite is looked up by sid, and the shadow reuses it. The text is drawn at
        /// sortingOrder +2 and its shadow at +1, both on the sprite's sorting layer, so the label
        /// draws above both images. In weather mode the bubble is scaled to 0.8.
        /// </summary>
        public void Initialization(string sid, int capacity, int max_capacity)
        {
            this.showTime = 2f;
            background.color = Color.white;
            SpriteRenderer component = this.GetComponent<SpriteRenderer>();
            component.sprite = SpriteManager.instance.GetSprite(sid.ToString());
            this.spriteShadow.sprite = component.sprite;
            this.text.text = capacity + "/" + max_capacity;
            this.textShadow.text = capacity + "/" + max_capacity;
            this.text.color = Color.white;
            this.textShadow.color = (Color) new Color32((byte) 78, (byte) 28, (byte) 1, byte.MaxValue);
            this.text.GetComponent<Renderer>().sortingLayerName = component.sortingLayerName;
            this.textShadow.GetComponent<Renderer>().sortingLayerName = component.sortingLayerName;
            this.text.GetComponent<Renderer>().sortingOrder = component.sortingOrder + 2;
            this.textShadow.GetComponent<Renderer>().sortingOrder = component.sortingOrder + 1;
            if (WorldManager.instance.IsWeather)
                this.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        }

        /// <summary>
        /// Rewrites both labels and resets their colours without restarting the countdown.
        /// </summary>
        public void UpdateCapacity(int capacity, int max_capacity)
        {
            this.text.text = capacity + "/" + max_capacity;
            this.textShadow.text = capacity + "/" + max_capacity;
            this.text.color = Color.white;
            this.textShadow.color = (Color) new Color32((byte) 78, (byte) 28, (byte) 1, byte.MaxValue);
        }

        /// <summary>
        /// MouseUp fires once, on the step that would take showTime to zero or below; after that
        /// the early return stops it from repeating. For example, with a fixedDeltaTime of 0.02, it
        /// fires on the 100th step.
        /// </summary>
        private void FixedUpdate()
        {
            if (this.showTime <= 0.0f)
                return;
            if (this.showTime - Time.fixedDeltaTime <= 0.0f)
                this.MouseUp();
            this.showTime -= Time.fixedDeltaTime;
        }

        public override void MouseUp()
        {
            base.MouseUp();
            transform.position = Vector3.one * 100f;
        }
    }
