/*
 * Drives a region picker panel. On Awake it parses the XML asset, starts the selection at the
 * first country, state and city, links every LocationPicker in the list back to this group and
 * initialises it, then sets the headings in Chinese or English from the saved language. Both
 * buttons destroy the enclosing Canvas, and the enter button also passes the current selection to
 * onEnter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace OBVATO.Unity.Picker
{
    public class LocationPickerGroup : MonoBehaviour
    {
        [SerializeField] private TextAsset xmlFileText;
        [HideInInspector] public LocationParser locationParser;
        public LocationInfo selectLocation;

        public List<LocationPicker> locationPickerList = new List<LocationPicker>();

        [SerializeField] private Button btnClose;
        [SerializeField] private Button btnEnter;

        public System.Action<LocationInfo> onEnter;


        private void Awake()
        {
            locationParser = new LocationParser(xmlFileText);
            // The parser and the starting selection are created before Init, so both exist when
            // each picker's Init runs.
            selectLocation = new LocationInfo(locationParser);
            Init();
        }

        private void Start()
        {
            if (btnClose)
                btnClose.onClick.AddListener(() =>
                {
                    Destroy(transform.GetComponentInParent<Canvas>().gameObject);
                });
            if (btnEnter)
                btnEnter.onClick.AddListener(() =>
                {
                    Destroy(transform.GetComponentInParent<Canvas>().gameObject);
                    // Unity's Destroy takes effect at the end of the frame, so the callback still
                    // runs and receives the selection.
                    onEnter?.Invoke(selectLocation);
                });
        }

        public void Init()
        {
            for (int i = 0; i < locationPickerList.Count; i++)
            {
                // The back-reference is assigned before the picker's Init is called.
                locationPickerList[i].myGroup = this;
                locationPickerList[i].Init();
            }

            // A saved value of 0, or no saved value, gives Chinese labels; any other value gives
            // English.
            int language = PlayerPrefs.GetInt("Language", 0);
            string title, country, state, city;
            title = language == 0 ? "地区选择" : "Region Select";
            country = language == 0 ? "国家" : "Country";
            state = language == 0 ? "省" : "State";
            city = language == 0 ? "市" : "City";

            // These child paths must exist under this transform; Find returns null for a missing
            // path.
            transform.Find("TopBar/Title").GetComponent<Text>().text = title;
            transform.Find("TitleBG/Item").GetComponentInChildren<Text>().text = country;
            transform.Find("TitleBG/Item (1)").GetComponentInChildren<Text>().text = state;
            transform.Find("TitleBG/Item (2)").GetComponentInChildren<Text>().text = city;
        }

        /// <summary>
        /// Asks every picker to redraw, for example after the selection has changed.
        /// </summary>
        public void onDateUpdate()
        {
            foreach (var l in locationPickerList)
            {
                l.Refresh();
            }
        }

        /// <summary>
        /// -1 means not measured yet; GetHeight reads the RectTransform height once and caches it.
        /// </summary>
        private float _height = -1;

        public float GetHeight()
        {
            if (_height == -1)
            {
                _height = GetComponent<RectTransform>().sizeDelta.y;
            }

            return _height;
        }
    }
}
