// Stand-in for TextMeshPro's dropdown (com.unity.textmeshpro, namespace TMPro): TMP_Dropdown with its options, value (-1,
// nothing picked, where it has a placeholder) and onValueChanged, and the list it opens. Show builds the list from the template the way TextMeshPro does (through the
// overridable CreateDropdownList, CreateItem and CreateBlocker), one item per option; picking an item's toggle sets the
// value and hides the list. Nothing is drawn and the list does not fade.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Opens and closes a dropdown list built from the template without fading it, positioning it
    /// or sizing it, and destroys the list as soon as it closes. Options, value and onValueChanged
    /// follow TextMeshPro's rules: the value is clamped to the options, or to -1 when there is a
    /// placeholder, and an unchanged value raises no event.
    /// </summary>
    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
    {
        /// <summary>One row of the open list.</summary>
        protected internal class DropdownItem : MonoBehaviour
        {
            [SerializeField] private TMP_Text m_Text;
            [SerializeField] private Image m_Image;
            [SerializeField] private RectTransform m_RectTransform;
            [SerializeField] private Toggle m_Toggle;

            public TMP_Text text { get => m_Text; set => m_Text = value; }
            public Image image { get => m_Image; set => m_Image = value; }
            public RectTransform rectTransform { get => m_RectTransform; set => m_RectTransform = value; }
            public Toggle toggle { get => m_Toggle; set => m_Toggle = value; }
        }

        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;
            [SerializeField] private Color m_Color = Color.white;

            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
            public Color color { get => m_Color; set => m_Color = value; }

            public OptionData() { }

            public OptionData(string text)
            {
                this.text = text;
            }

            public OptionData(Sprite image)
            {
                this.image = image;
            }

            public OptionData(string text, Sprite image)
            {
                this.text = text;
                this.image = image;
            }

            public OptionData(string text, Sprite image, Color color)
            {
                this.text = text;
                this.image = image;
                this.color = color;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private RectTransform m_Template;
        [SerializeField] private TMP_Text m_CaptionText;
        [SerializeField] private TMP_Text m_ItemText;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private int m_Value;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        [SerializeField] private float m_AlphaFadeSpeed = 0.15f;

        private GameObject m_Dropdown;
        private GameObject m_Blocker;
        private readonly List<DropdownItem> m_Items = new List<DropdownItem>();
        private bool validTemplate;

        public RectTransform template { get => m_Template; set => m_Template = value; }

        public TMP_Text captionText
        {
            get => m_CaptionText;
            set
            {
                m_CaptionText = value;
                RefreshShownValue();
            }
        }

        public TMP_Text itemText { get => m_ItemText; set => m_ItemText = value; }

        /// <summary>Shown while nothing is picked: with one, the value may be -1 (no option).</summary>
        public Graphic placeholder { get => m_Placeholder; set => m_Placeholder = value; }

        public List<OptionData> options
        {
            get => m_Options;
            set
            {
                m_Options = value ?? new List<OptionData>();
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public float alphaFadeSpeed { get => m_AlphaFadeSpeed; set => m_AlphaFadeSpeed = value; }

        public int value
        {
            get => m_Value;
            set => SetValue(value, true);
        }

        public void SetValueWithoutNotify(int input) => SetValue(input, false);

        public bool IsExpanded => m_Dropdown != null;

        private void SetValue(int newValue, bool sendCallback)
        {
            if (newValue == m_Value || options.Count == 0)
                return;
            m_Value = Mathf.Clamp(newValue, m_Placeholder != null ? -1 : 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Value);
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_Template != null)
                m_Template.gameObject.SetActive(false);
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        protected override void OnDisable()
        {
            ImmediateDestroyDropdownList();
            if (m_Blocker != null)
                DestroyBlocker(m_Blocker);
            m_Blocker = null;
            base.OnDisable();
        }

        /// <summary>Shows the selected option's text on the caption.</summary>
        public void RefreshShownValue()
        {
            // Only the caption text is set here. TextMeshPro's version also updates the caption
            // image and enables the placeholder when there are no options or the value is -1.
            OptionData data = options.Count > 0 && m_Value >= 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;
            if (m_CaptionText != null)
                m_CaptionText.text = data?.text ?? string.Empty;
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
                this.options.Add(new OptionData(option));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = m_Placeholder != null ? -1 : 0;
            RefreshShownValue();
        }

        /// <summary>Finds the template's item toggle and makes it the row every option is copied from.</summary>
        private void SetupTemplate()
        {
            validTemplate = false;
            if (m_Template == null)
                return;
            Toggle itemToggle = m_Template.GetComponentInChildren<Toggle>(true);
            // An unusable template makes Show return without a message, unlike TextMeshPro, which
            // logs an error and deactivates the template.
            if (itemToggle == null || itemToggle.transform == m_Template || !(itemToggle.transform.parent is RectTransform))
                return;
            DropdownItem item = itemToggle.gameObject.GetComponent<DropdownItem>() ?? itemToggle.gameObject.AddComponent<DropdownItem>();
            if (m_ItemText != null)
                item.text = m_ItemText;
            item.toggle = itemToggle;
            item.rectTransform = (RectTransform)itemToggle.transform;
            m_Template.gameObject.SetActive(false);
            validTemplate = true;
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();

        public virtual void OnSubmit(BaseEventData eventData) => Show();

        /// <summary>Opens the list: a copy of the template with one item per option and a blocker over the canvas.</summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null)
                return;

            var canvases = new List<Canvas>();
            gameObject.GetComponentsInParent(false, canvases);
            if (canvases.Count == 0)
                return;
            Canvas rootCanvas = canvases[canvases.Count - 1];
            foreach (Canvas canvas in canvases)
            {
                if (canvas.isRootCanvas)
                {
                    rootCanvas = canvas;
                    break;
                }
            }

            if (!validTemplate)
            {
                SetupTemplate();
                if (!validTemplate)
                    return;
            }

            m_Template.gameObject.SetActive(true);
            m_Dropdown = CreateDropdownList(m_Template.gameObject);
            m_Dropdown.name = "Dropdown List";
            m_Dropdown.SetActive(true);
            // The copied list keeps the template's own rect, while TextMeshPro resizes it to fit
            // the items and moves it inside the root canvas.
            m_Dropdown.transform.SetParent(m_Template.parent, false);

            DropdownItem itemTemplate = m_Dropdown.GetComponentInChildren<DropdownItem>();
            itemTemplate.gameObject.SetActive(true);
            m_Items.Clear();
            for (int i = 0; i < options.Count; ++i)
            {
                DropdownItem item = AddItem(options[i], itemTemplate);
                if (item == null || item.toggle == null)
                    continue;
                item.toggle.isOn = value == i;
                item.toggle.onValueChanged.AddListener(_ => OnSelectItem(item.toggle));
            }

            m_Template.gameObject.SetActive(false);
            itemTemplate.gameObject.SetActive(false);
            m_Blocker = CreateBlocker(rootCanvas);
        }

        private DropdownItem AddItem(OptionData data, DropdownItem itemTemplate)
        {
            DropdownItem item = CreateItem(itemTemplate);
            item.rectTransform.SetParent(itemTemplate.rectTransform.parent, false);
            item.gameObject.SetActive(true);
            item.gameObject.name = "Item " + m_Items.Count + (data.text != null ? ": " + data.text : "");
            if (item.toggle != null)
                item.toggle.isOn = false;
            if (item.text != null)
                item.text.text = data.text;
            if (item.image != null)
            {
                item.image.sprite = data.image;
                item.image.color = data.color;
                item.image.enabled = item.image.sprite != null && data.color.a > 0;
            }
            m_Items.Add(item);
            return item;
        }

        /// <summary>A full-canvas button under the list that closes it when clicked outside.</summary>
        protected virtual GameObject CreateBlocker(Canvas rootCanvas)
        {
            var blocker = new GameObject("Blocker");
            RectTransform blockerRect = blocker.AddComponent<RectTransform>();
            blockerRect.SetParent(rootCanvas.transform, false);
            blockerRect.anchorMin = Vector3.zero;
            blockerRect.anchorMax = Vector3.one;
            blockerRect.sizeDelta = Vector2.zero;
            blocker.AddComponent<GraphicRaycaster>();
            Image blockerImage = blocker.AddComponent<Image>();
            blockerImage.color = Color.clear;
            Button blockerButton = blocker.AddComponent<Button>();
            blockerButton.onClick.AddListener(Hide);
            return blocker;
        }

        protected virtual void DestroyBlocker(GameObject blocker) => Destroy(blocker);

        protected virtual GameObject CreateDropdownList(GameObject template) => Instantiate(template);

        protected virtual void DestroyDropdownList(GameObject dropdownList) => Destroy(dropdownList);

        protected virtual DropdownItem CreateItem(DropdownItem itemTemplate) => Instantiate(itemTemplate);

        protected virtual void DestroyItem(DropdownItem item) { }

        /// <summary>Closes the list and gives the selection back to the dropdown.</summary>
        public void Hide()
        {
            // The list is destroyed right away, while TextMeshPro first fades it out over
            // alphaFadeSpeed and destroys it later in a coroutine.
            if (m_Dropdown != null)
                ImmediateDestroyDropdownList();
            if (m_Blocker != null)
                DestroyBlocker(m_Blocker);
            m_Blocker = null;
            Select();
        }

        private void ImmediateDestroyDropdownList()
        {
            foreach (DropdownItem item in m_Items)
                if (item != null)
                    DestroyItem(item);
            m_Items.Clear();
            if (m_Dropdown != null)
                DestroyDropdownList(m_Dropdown);
            m_Dropdown = null;
        }

        private void OnSelectItem(Toggle toggle)
        {
            if (!toggle.isOn)
                toggle.SetIsOnWithoutNotify(true);
            int selectedIndex = -1;
            Transform tr = toggle.transform;
            Transform parent = tr.parent;
            for (int i = 1; i < parent.childCount; i++)
            {
                if (parent.GetChild(i) == tr)
                {
                    selectedIndex = i - 1;
                    break;
                }
            }
            if (selectedIndex < 0)
                return;
            value = selectedIndex;
            Hide();
        }
    }
}
