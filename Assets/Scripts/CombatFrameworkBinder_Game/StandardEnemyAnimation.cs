/*
 * Builds an enemy's visuals. onInit instantiates a root object, either from a resource or empty,
 * and creates one tk2d sprite per definition under the transform its path names. It also sets wrap
 * modes on the legacy Animation clips. receiveEvent is the single entry point: it resets the
 * sprites, plays the clip mapped from the event name, and starts the configured sprite animations
 * and sound. For most events it also arms a countdown that Update uses to return to "normal".
 * getAnimationName maps names without a clip to an empty string, so nothing plays for them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Standard enemy animation.
/// </summary>
public class StandardEnemyAnimation : EnemyAnimation
{
    // Serializable classes
    #region Serialize Classes
    /**
     * SpriteBuilder
     */
    public class SpritePointDefinition
    {
        public string spriteName;       // This sprite will be shown in the sprite collection identified by getSpriteCollectionName()
        public string path;             // The sprite is the child of the transform found by this path
        /// <summary>
        /// Applied as the sprite's local position under its parent transform.
        /// </summary>
        public Vector3 offset = Vector3.zero;
        /// <summary>
        /// Applied as the sprite's local scale.
        /// </summary>
        public Vector3 scale = Vector3.one;
    }

    public class EventAnimation
    {
        public string eventName;        // Please notice the case of the event name
        public List<SpriteAnimation> spriteAnimations;
        public string sfxName;
    }

    public class SpriteAnimation
    {
        public int spriteIndex;         // Index in the list of sprite point definition
        public SpriteAnimationDef def;
    }

    public class StandardEnemyAnimationProperty
    {
        public string name;
        public string resourceName;     // The prefab path of the root game object, default is GameObject
         
        public List<SpritePointDefinition> spritePointDefinitions;  // Sprite builder description

        public List<EventAnimation>  eventAnimations;

        /// <summary>
        /// Resolved lazily by getWeakPointTrans; a path with no match throws.
        /// </summary>
        public List<string> weakPointPaths;
    }
    #endregion

    #region Member Variables
    protected GameObject animationGO;
    protected tk2dSprite[] sprites;
    protected List<Transform> weakPointTrans;
    #endregion

    // For temporary uses
    private float backToNormalTime;

    private StandardEnemyAnimationProperty property
    {
        get { return (StandardEnemyAnimationProperty)_property; }
    }

    public override System.Type getPropertyType()
    {
        return typeof(StandardEnemyAnimationProperty);
    }

    public override string getName()
    {
        return property.name;
    }

    public GameObject getAnimationGO()
    {
        return animationGO;
    }

    public override string getSpriteCollectionName()
    {
        // Underscores are removed from the loader's file name; e.g. "Enemy_A" becomes
        // "EnemyASpriteCollection".
        return loader.fileName.Replace("_", string.Empty) + "SpriteCollection";
    }

    public virtual string getSpriteName(int index) {
        return property.spritePointDefinitions[index].spriteName;
    }

    /// <summary>
    /// Return the animation name accroding to the event name (NOT the sprite name).
    /// </summary>
    /// <returns>The animation name.</returns>
    /// <param name="eventName">Event name.</param>
    public virtual string getAnimationName(string eventName) {
        // Unlisted events such as "dismiss" map to an empty string, which no clip lookup matches.
        switch (eventName) {
            case "showUp": 
            return "comeout";

            case "normal": 
            return "idle";

            case "beingHit": 
            return "wounded";

            case "attack": 
            return "attack";
            
            case "die": 
            return "die";

            default: 
                return string.Empty;
        }
    }

    /// <summary>
    /// Gets the event animation definition by event name.
    /// </summary>
    /// <returns>The event animation.</returns>
    /// <param name="eventName">Event name.</param>
    protected virtual EventAnimation getEventAnimation(string eventName) {
        // The first match wins, and the comparison is case-sensitive.
        foreach (EventAnimation eventAnimation in property.eventAnimations)   {
            if (eventAnimation.eventName == eventName) {
                return eventAnimation;
            }
        }

        return null;
    }

    #region Life Cycle
    public override void onInit()
    {
        // An empty resource name gives a bare GameObject with no Animation component, so clip
        // playback and lengths are skipped.
        if (property.resourceName == string.Empty) {
            animationGO = new GameObject("animationGO");
        } else {
            animationGO = (GameObject) Instantiate(LocalResources.sharedInstance.load(property.resourceName));
        }
        
        // Add it to the Enemy object
        animationGO.transform.parent = transform;
        animationGO.transform.localPosition = Vector3.zero;

        // Create and setup sprites
        sprites = new tk2dSprite[property.spritePointDefinitions.Count];

        for (int i = 0; i < property.spritePointDefinitions.Count; i++)
        {
            SpritePointDefinition spDefinition = property.spritePointDefinitions[i];

            sprites[i] = TK2DUtility.sharedInstance.createSprite(getSpriteCollectionName(), getSpriteName(i));

            // Sprites are parented inside the animation root; an empty path puts them directly
            // under it.
            sprites[i].transform.parent = findTransform(spDefinition.path);
            sprites[i].transform.localPosition = spDefinition.offset;
            sprites[i].transform.localScale = spDefinition.scale;
        }

        // Setup animations
        if (animationGO.animation != null)
        {
            // Reaction clips play once, and only the idle clip ("normal") loops.
            AnimationState state = animationGO.animation[getAnimationName("showUp")];
            if (state != null) {
                state.wrapMode = WrapMode.Once;
            }
            
            state = animationGO.animation[getAnimationName("normal")];
            if (state != null) {
                state.wrapMode = WrapMode.Loop;
            }

            state = animationGO.animation[getAnimationName("attack")];
            if (state != null) {
                state.wrapMode = WrapMode.Once;
            }

            state = animationGO.animation[getAnimationName("die")];
            if (state != null) {
                state.wrapMode = WrapMode.Once;
            }

            state = animationGO.animation[getAnimationName("beingHit")];
            if (state != null) {
                state.wrapMode = WrapMode.Once;
                // The hit clip plays on a higher layer than the default 0, so it overrides the
                // base clip while it runs.
                state.layer = 1;
            }
        }

        // Preload the sound effects of the event animations
        foreach (EventAnimation eventAnimation in property.eventAnimations)
        {
            // Sounds are loaded up front so that receiveEvent can play them without loading.
            if (eventAnimation.sfxName != null) {
                Utility.loadSFX(eventAnimation.sfxName);
            }
        }
    }

    protected override void Update()
    {
        base.Update();
        
        // Counts down backToNormalTime and switches to idle when it expires.
        checkBackToNormal();
    }

    public override void setAnimationSpeed(string eventName, float speed)
    {
        if (animationGO.animation == null) {
            return;
        }

        AnimationState state = animationGO.animation[getAnimationName(eventName)];
        if (state != null) {
            state.speed = speed;
        }
    }
    #endregion

    /// <summary>
    /// Resets the sprites to the base state.
    /// </summary>
    protected void resetSprites()
    {
        // Restores each sprite's base frame, white color and unit scale after any sprite
        // animation.
        for (int i = 0; i < sprites.Length; i++)
        {
            SpriteAnimationPlayer.stop(sprites[i]);

            sprites[i].color = Color.white;
			sprites[i].scale = new Vector3(1.0f,1.0f,1.0f);
            TK2DUtility.sharedInstance.changeSprite(sprites[i], getSpriteName(i));
        }
    }

    public List<Transform> getPointTrans(List<string> paths)
    {
        List<Transform> list = new List<Transform>();

        for (int i = 0; i < paths.Count; i++)
        {
            string path = paths[i];
            Transform trans = findTransform(path);
            if (trans == null)
            {
                throw new System.Exception("Transform not found: " + path);
            }
            list.Add(trans);
        }

        return list;
    }

    public override List<Transform> getWeakPointTrans()
    {
        // Cached after the first call; receiveEvent reads this field directly for the attack
        // effect.
        if (weakPointTrans == null)
        {
            weakPointTrans = getPointTrans(property.weakPointPaths);
        }
        return weakPointTrans;
    }

    public override Transform findTransform(string path)
    {
        if (path == string.Empty)
            return animationGO.transform;

        return findTransformIn(animationGO.transform, path);
    }

    protected static Transform findTransformIn(Transform tran, string path)
    {
        // Transform.Find covers direct children and slash paths; failing that, the search goes
        // depth-first through children and returns the first match in child order.
        Transform result = tran.Find(path);

        if (result != null)
            return result;

        foreach (Transform child in tran)
        {
            result = findTransformIn(child, path);
            if (result != null)
                return result;
        }

        return null;
    }

    protected void stopAllSpriteAnimations()
    {
        foreach (tk2dSprite sprite in sprites)
        {
            SpriteAnimationPlayer.stop(sprite);
        }
    }

    public override float eventAnimationLength(string eventName)
    {
        float length = 0f;
        string aniName = getAnimationName(eventName);

        // Events without a clip report a length of 0.
        if (animationGO.animation != null && animationGO.animation[aniName] != null) {
            length = animationGO.animation[aniName].length;
        }

        return length;
    }

    /// <summary>
    /// Whether the animation will automatically back to normal state.
    /// </summary>
    /// <returns><c>true</c>, if automatically back to normal state, <c>false</c> otherwise.</returns>
    /// <param name="eventName">Event name.</param>
    public virtual bool shouldBackToNormal(string eventName)
    {
        // These events end in their own state; every other event returns to idle once its clip has
        // finished.
        if (eventName == "die" || eventName == "normal" || eventName == "dismiss") {
            return false;
        }

        return true;
    }

    public override void receiveEvent(string eventName)
    {
        // Every event starts from clean sprites, so effects from a previous event never stack.
        stopAllSpriteAnimations();
        resetSprites();

        if (eventName == "dismiss") {
            if (animationGO.animation != null) {
                animationGO.animation.Stop();
            }
            // Dismiss stops all clips and disarms the return to idle.
            resetBackToNormalTime();
        } else {

            // Animate the mesh
            playAnimation(eventName);

            // Back to normal automatically or not
            if (shouldBackToNormal(eventName)) {
                // E.g. a 0.5 s beingHit clip returns to idle after 0.5 s; an event with no clip
                // returns on the next frame.
                backToNormalTime = eventAnimationLength(eventName);
            } else {
                resetBackToNormalTime();
            }

            // Animate the sprites
            EventAnimation eventAnimation = getEventAnimation(eventName);

            if (eventAnimation != null) {

                // Play sound if there is sound configured                
                if (eventAnimation.sfxName != null) {
                    // Pitch varies randomly between 0.5 and 1.5 on each play.
                    float pitch = UnityEngine.Random.value + 0.5f;
                    Utility.playOneShotWithPitch(eventAnimation.sfxName,pitch);
                }

                foreach (SpriteAnimation spriteAnimation in eventAnimation.spriteAnimations)
                {
                    // spriteIndex uses the same order as spritePointDefinitions, since sprites was
                    // built from them.
                    tk2dSprite sprite = sprites[spriteAnimation.spriteIndex];
                    SpriteAnimationPlayer.create(sprite, spriteAnimation.def);
                }
            }

            // The effect sprite is placed at the first weak point's position.
            if (eventName == "attack" && weakPointTrans.Count > 0) {
                tk2dSprite atkFX = TK2DUtility.sharedInstance.createSprite("StageSpriteCollection", "gp_item_efx_m");
                Vector3 pos = weakPointTrans[0].position;
                pos.z = -0.7f;
                atkFX.transform.position = pos;
                DestorySelf des = atkFX.gameObject.AddComponent<DestorySelf>();
                // The effect object is given a 1-second delay through its DestorySelf component.
                des.delay = 1.0f;
            }
        }
    }

    protected virtual void playAnimation(string eventName)
    {
        string aniName = getAnimationName(eventName);

        if (animationGO.animation != null && animationGO.animation[aniName] != null)
        {
            animationGO.animation.Play(aniName);
        }        
    }

    protected void resetBackToNormalTime()
    {
        backToNormalTime = -1f;
    }

    protected void checkBackToNormal()
    {
        // A negative value means no return to idle is pending.
        if (backToNormalTime >= 0f)
        {
            backToNormalTime -= Time.deltaTime;
            if (backToNormalTime <= 0f)
            {
                resetBackToNormalTime();
                backToNormal();
            }
        }
    }

    protected virtual void backToNormal()
    {
        receiveEvent("normal");
    }

    public override void setSpeed(float speed) {
        // Adjusts only the clip literally named "idle", not a name from getAnimationName.
        if (animationGO.animation == null || animationGO.animation["idle"] == null) {
            return;
        }
        animationGO.animation["idle"].speed = speed;
    }
}
