using UnityEngine;
using UnityEngine.UI;

namespace OBVATO.Unity.Picker
{
    /// <summary>
    /// One wheel of a LocationPickerGroup: the country/region, state or city column. Its texts
    /// show the neighbours of the selection, the middle one the selection itself.
    /// </summary>
    public class LocationPicker : MonoBehaviour
    {
        public enum Level
        {
            CountryRegion,
            State,
            City
        }

        [SerializeField] private Level level;
        /// <summary>
        /// Top to bottom; an odd count puts the selection in the middle.
        /// </summary>
        [SerializeField] private Text[] itemTexts = new Text[0];

        [HideInInspector] public LocationPickerGroup myGroup;

        public void Init()
        {
            Refresh();
        }

        public void Refresh()
        {
            int middle = itemTexts.Length / 2;
            for (int i = 0; i < itemTexts.Length; i++)
            {
                LocationInfo info = Step(myGroup.selectLocation, i - middle);
                itemTexts[i].text = info.IsValid() ? GetName(info) : "";
            }
        }

        /// <summary>
        /// Turns the wheel by step items; the levels below this one go back to their first item.
        /// </summary>
        public void Move(int step)
        {
            LocationInfo info = Step(myGroup.selectLocation, step);
            if (info.IsValid())
            {
                myGroup.selectLocation = info;
                myGroup.onDateUpdate();
            }
        }

        private LocationInfo Step(LocationInfo info, int step)
        {
            switch (level)
            {
                case Level.CountryRegion:
                    return info.ChangeCountryRegionIndex(step);
                case Level.State:
                    return info.ChangeStateIndex(step);
                default:
                    return info.ChangeCityIndex(step);
            }
        }

        private string GetName(LocationInfo info)
        {
            switch (level)
            {
                case Level.CountryRegion:
                    return info.GetCountryRegion().Item1;
                case Level.State:
                    return info.GetState().Item1;
                default:
                    return info.GetCity().Item1;
            }
        }
    }
}
