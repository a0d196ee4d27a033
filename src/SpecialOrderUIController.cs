using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the special order panel of the step screens: created on first use under the
/// RecipeManager, it holds the panel that shows the current special order when an added item
/// meets one of its requests, and shakes the friend's head when an item is refused. The cafeteria
/// unloads the panel when a recipe is left.
/// </summary>
public class SpecialOrderUIController : MonoBehaviour
{
    private static SpecialOrderUIController m_Instance = null;

    public static bool IsInstanceNull
    {
        get { return m_Instance == null; }
    }

    public static SpecialOrderUIController Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject obj = new GameObject("SpecialOrderUIController");
                m_Instance = obj.AddComponent<SpecialOrderUIController>();
                m_Instance.transform.parent = RecipeManager.Instance.transform;
            }
            return m_Instance;
        }
    }

    protected SpecialOrderPanel m_SpecialOrderUI = null;

    /// <summary>
    /// The panel, created when first asked for.
    /// </summary>
    public SpecialOrderPanel SpecialOrderUI
    {
        get
        {
            if (m_SpecialOrderUI == null)
            {
                GameObject panelObject = new GameObject("SpecialOrderUI");
                panelObject.transform.parent = transform;
                m_SpecialOrderUI = panelObject.AddComponent<SpecialOrderPanel>();
            }
            return m_SpecialOrderUI;
        }
    }

    public void UnloadSpecialOrderPanel()
    {
        if (m_SpecialOrderUI != null)
        {
            Destroy(m_SpecialOrderUI.gameObject);
            m_SpecialOrderUI = null;
        }
    }

    protected virtual void Awake()
    {
        if (m_Instance == null)
        {
            m_Instance = this;
        }
    }

    protected virtual void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }

    /// <summary>
    /// The special order panel of a step screen. Its look is the "SpecialOrderItem" prefab
    /// (Resources "Prefabs/GameScene/SpecialOrderItem"), loaded when first shown; without it the
    /// panel keeps its state and shows nothing.
    /// </summary>
    public class SpecialOrderPanel : MonoBehaviour
    {
        public const string SPECIAL_ORDER_ITEM_PREFAB_PATH = RecipeAssetsLoader.PREFAB_ROOT + "SpecialOrderItem";
        public const string SHAKE_HEAD_ANIMATION_NAME = "ShakeHead";

        /// <summary>
        /// Seconds the order stays shown after an item met one of its requests.
        /// </summary>
        public const float SHOW_DURATION = 3.0f;

        protected SpecialOrderItem m_SpecialOrderItem = null;
        protected float m_ShownTimeLeft = 0f;

        /// <summary>
        /// An item was added (itemId) or refused (null). A refused item shakes the head; an added
        /// item that meets a request of the current special order, or any item with forceShow,
        /// shows the order with its requests updated.
        /// </summary>
        public void OnItemAdded(string itemId, bool forceShow)
        {
            SpecialOrder specialOrder = GetCurrentSpecialOrder();
            if (specialOrder == null)
            {
                return;
            }

            if (itemId == null)
            {
                ShakeHead();
                return;
            }

            specialOrder.UpdateRequestAccomplishment();
            if (forceShow || MeetsARequest(specialOrder, itemId))
            {
                ShowOrder(specialOrder);
            }
        }

        /// <summary>
        /// The friend shakes the head (an item refused, a locked gift chosen): the order is shown,
        /// since the head is on its card.
        /// </summary>
        public void ShakeHead()
        {
            SpecialOrder specialOrder = GetCurrentSpecialOrder();
            if (specialOrder != null)
            {
                ShowOrder(specialOrder);
            }
            if (m_SpecialOrderItem == null || !m_SpecialOrderItem.gameObject.activeSelf)
            {
                return;
            }

            Animation animation = m_SpecialOrderItem.GetComponentInChildren<Animation>();
            if (animation != null && animation.GetClip(SHAKE_HEAD_ANIMATION_NAME) != null)
            {
                animation.Play(SHAKE_HEAD_ANIMATION_NAME);
            }
        }

        protected virtual void Update()
        {
            if (m_ShownTimeLeft <= 0f || (!PauseManager.IsInstanceNull && PauseManager.Instance.IsPaused))
            {
                return;
            }

            m_ShownTimeLeft -= Time.deltaTime;
            if (m_ShownTimeLeft <= 0f && m_SpecialOrderItem != null)
            {
                m_SpecialOrderItem.gameObject.SetActive(false);
            }
        }

        protected void ShowOrder(SpecialOrder specialOrder)
        {
            m_ShownTimeLeft = SHOW_DURATION;
            LoadSpecialOrderItem();
            if (m_SpecialOrderItem != null)
            {
                m_SpecialOrderItem.gameObject.SetActive(true);
                m_SpecialOrderItem.UpdateItem(specialOrder, false);
            }
        }

        protected void LoadSpecialOrderItem()
        {
            if (m_SpecialOrderItem != null)
            {
                return;
            }

            GameObject prefab = Resources.Load(SPECIAL_ORDER_ITEM_PREFAB_PATH) as GameObject;
            if (prefab == null)
            {
                return;
            }

            GameObject itemObject = Instantiate(prefab) as GameObject;
            itemObject.transform.parent = transform;
            itemObject.transform.localPosition = Vector3.zero;
            itemObject.transform.localScale = Vector3.one;
            m_SpecialOrderItem = itemObject.GetComponent<SpecialOrderItem>();
            if (m_SpecialOrderItem == null)
            {
                Destroy(itemObject);
                return;
            }
            itemObject.SetActive(false);
        }

        private static SpecialOrder GetCurrentSpecialOrder()
        {
            if (RecipeManager.IsInstanceNull || RecipeManager.Instance.Recipe == null || RecipeManager.Instance.HideChallenge)
            {
                return null;
            }
            return RecipeManager.Instance.Recipe.CurrentSpecialOrder;
        }

        private static bool MeetsARequest(SpecialOrder specialOrder, string itemId)
        {
            IList<SpecialOrderRequest> requests = specialOrder.Requests;
            if (requests == null)
            {
                return false;
            }
            foreach (SpecialOrderRequest request in requests)
            {
                if (request.IsAccomplished && request.RequestValue == itemId)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
