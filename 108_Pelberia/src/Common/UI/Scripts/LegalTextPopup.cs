using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using BelvoTo.Utilities;

namespace Common.UI.Scripts
{
    public class LegalTextPopup : MonoBehaviour
    {
        public enum TextType
        {
            PrivacyPolicy,
            TermsAndConditions,
        }

        private readonly List<string> _pages = new List<string>();
        /// <summary>
        /// Each page holds at most 15000 characters, so a 32000-character text gives pages of
        /// 15000, 15000 and 2000, with buttons labelled 1 to 3.
        /// </summary>
        private const int CharCountPerPage = 15000;
        private readonly List<GameObject> _pageButtons = new List<GameObject>();

        [SerializeField]
        private ScrollRect _scrollRect;
        [SerializeField]
        private TMP_Text _textField;
        [SerializeField]
        private GameObject _pageButtonPrefab;

        /// <summary>
        /// Hide runs first so buttons from a previous Show are destroyed before new ones are made;
        /// without it the button list would stop matching the page list.
        /// </summary>
        public void Show(TextType textType)
        {
            Hide();
            gameObject.SetActive(true);

            string textAssetPath = "";
            switch (textType)
            {
                case TextType.PrivacyPolicy:
                    textAssetPath = "PrivacyPolicy";
                    break;
                case TextType.TermsAndConditions:
                    textAssetPath = "TermsAndConditions";
                    break;
            }

            // The enum value maps straight to a Resources asset name, so a new TextType needs a
            // matching case here.
            TextAsset text = Resources.Load<TextAsset>(textAssetPath);

            // Split text on pages with a maximum character count
            _pages.Clear();
            // Min on the last slice keeps Substring inside the string; an empty text gives no
            // pages, and the deferred call to page 0 would then index past the list.
            for (int i = 0; i < text.text.Length; i += CharCountPerPage)
            {
                string page = text.text.Substring(i, Mathf.Min(CharCountPerPage, text.text.Length - i));
                _pages.Add(page);
            }

            // Create buttons for each page
            CreatePageButtons();

            // Load initial page on the next frame, as the text field is not correctly initialized yet at this point in code
            StartCoroutine(CoroutineRunner.RunAtEndOfFrame(() =>
            {
                OnPageButtonPressed(0);
            }));
        }

        public void Hide()
        {
            _textField.text = "";

            foreach (GameObject pageButton in _pageButtons)
            {
                Destroy(pageButton);
            }
            _pageButtons.Clear();

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Button colours are always rebuilt from the prefab's ColorBlock, so the selected page
        /// keeps the prefab's normal colour and every other page shows its disabled colour.
        /// </summary>
        private void OnPageButtonPressed(int page)
        {
            _textField.text = _pages[page];

            for (int i = 0; i < _pages.Count; i++)
            {
                ColorBlock colors = _pageButtonPrefab.GetComponent<Button>().colors;
                if (i != page)
                {
                    colors.normalColor = colors.disabledColor;
                }
                // This assumes _pageButtons and _pages have the same count and order, which
                // CreatePageButtons keeps by adding one button per page.
                _pageButtons[i].GetComponent<Button>().colors = colors;
            }

            // Scroll scroll view to top (we need to do that at the end of the frame to ensure the scroll rect has already been updated due to the text field change)
            StartCoroutine(ScrollToTop());
        }

        private IEnumerator ScrollToTop()
        {
            yield return new WaitForEndOfFrame();
            _scrollRect.verticalNormalizedPosition = 1;
        }

        private void CreatePageButtons()
        {
            for (int i = 0; i < _pages.Count; i++)
            {
                int capturedI = i; // Capture the current value of i due to lambda expression below
                // Copies sit beside the prefab under the same parent; the prefab itself stays as
                // the colour template and is not added to the list.
                GameObject pageButton = Instantiate(_pageButtonPrefab, _pageButtonPrefab.transform.parent);
                pageButton.SetActive(true);
                Button pageButtonComponent = pageButton.GetComponent<Button>();
                pageButtonComponent.GetComponentInChildren<TMP_Text>().text = (i + 1).ToString();
                pageButtonComponent.onClick.AddListener(() => OnPageButtonPressed(capturedI));

                _pageButtons.Add(pageButton);
            }
        }
    }
}
