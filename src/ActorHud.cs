/*
 * Lays out an overhead display for an actor. Awake positions the HP bar, class icon point and buff
 * icons, and creates a hidden collision mark whose scale tween compensates for the parent's scale.
 * SetActor reparents the display under an actor above its collider, Update rescales it as the
 * battle camera zooms, and EnableCollisionMark shows or hides the mark with one of two sprites.
 */
using UnityEngine;

public class ActorHud : MonoBehaviour {

    public enum CollisionMarkType
    {
        Normal = 0,
        Critical,
    }

    /// <summary>
    /// Last integer orthographic size applied; it starts at 0, so the first frame with a battle
    /// camera rescales the display.
    /// </summary>
    int mCameraSize;

    public Vector3 actionableMarkPosition { get; private set; }
    public Vector3 classIconPosition { get; private set; }
    public Transform hpBarTransform { get; private set; }
    public Transform buffIconTransform { get; private set; }
    public GameObject collisionMarkObject { get; private set; }
    public tk2dSprite collisionMarkSprite { get; private set; }

	void Awake ()
    {
        hpBarTransform = transform.FindChild("HpBar");
        tk2dSprite healthBarBackSprite = hpBarTransform.FindChild("hpbar_background").GetComponent<tk2dSprite>();
        // Moves the HP bar left by half the scaled width of its background, so its original
        // position becomes the bar's horizontal centre.
        hpBarTransform.transform.localPosition -= new Vector3(hpBarTransform.localScale.x * healthBarBackSprite.GetBounds().size.x / 2.0f, 0.0f , 0.0f);

        actionableMarkPosition = new Vector3(0, 10.0f, 0);
        classIconPosition = hpBarTransform.transform.localPosition - new Vector3(24.0f / hpBarTransform.localScale.x, 0, 3.0f);
        
        buffIconTransform = transform.FindChild("BuffIcons");
        buffIconTransform.localPosition = hpBarTransform.transform.localPosition + new Vector3(15.0f * hpBarTransform.localScale.x, 35, 0);
        // The parent setter keeps the world position just computed, so the icons stay in place and
        // then follow the HP bar.
        buffIconTransform.parent = hpBarTransform;

        // Inverse of the parent's x and y scale, so Awake needs a parent; multiplying the tween
        // endpoints by it makes the mark's scaling cancel the parent's.
        Vector3 scaleSizeVec = new Vector3(1.0f / gameObject.transform.parent.localScale.x, 
			1.0f / gameObject.transform.parent.localScale.y, 1.0f);

        collisionMarkObject = CommonTools.AddChild(gameObject, Resources.Load("Prefabs/Etc/CollisionMark") as GameObject, true);
		collisionMarkObject.transform.localPosition = new Vector3(50.0f, 50.0f, -1.0f);
        collisionMarkSprite = collisionMarkObject.GetComponent<tk2dSprite>();
        collisionMarkObject.SetActive(false);
        TweenScale tween = collisionMarkObject.GetComponent<TweenScale>();
        if (tween)
        {
            tween.from = Vector3.Scale(tween.from, scaleSizeVec);
            tween.to = Vector3.Scale(tween.to, scaleSizeVec);
        }
	}

    public void SetActor(Actor actor)
    {
        Transform bodyTransform = actor.transform;
        transform.parent = bodyTransform;

        Collider modelCollider = actor.collider;
        if (modelCollider == null)
        {
            transform.localPosition = Vector3.zero;
            return;
        }

        // The world-space top of the bounds, less the body's local position and plus 50, is
        // divided by the lossy y scale to become a local height.
        Vector3 maxVec = modelCollider.bounds.max;
        maxVec -= bodyTransform.localPosition;
        transform.localPosition = new Vector3(0, (maxVec.y + 50.0f) / transform.lossyScale.y, 0);
    }

	// Update is called once per frame
	void Update ()
    {
        if (BattleController.instance && BattleController.instance.battleCamera)
        {
			int cameraSize = (int)BattleController.instance.battleCamera.camera.orthographicSize;
			if (mCameraSize != cameraSize)
			{
				mCameraSize = cameraSize;

				// Scale grows as the camera zooms out but never drops below 1: size 1200 gives 1 +
				// 400/800 = 1.5, while size 600 gives 0.75, which is clamped to 1.
				float ratio = Mathf.Max(1.0f + (cameraSize - 800)/800.0f, 1.0f);
				transform.localScale = new Vector3(ratio, ratio, 1.0f);
			}
        }
	}

    public void EnableCollisionMark(bool enabled, CollisionMarkType type)
    {
        if (collisionMarkObject)
        {
			string markAnimationName = "FX_crash";
            // Disabling only hides the object; the sprite chosen last time stays set.
            collisionMarkObject.SetActive(enabled);
            if (enabled)
            {
                if(type == CollisionMarkType.Critical)
                    markAnimationName = "FX_critical";
                collisionMarkSprite.spriteId = collisionMarkSprite.GetSpriteIdByName(markAnimationName);
            }
        }
    }
}
