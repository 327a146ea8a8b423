/*
 * Holds a location selection as three indices into the XML loaded by a LocationParser: a
 * CountryRegion node, a State child of that node, and a City child of that State. The Change
 * methods return a fresh LocationInfo with one index shifted and every lower level reset to zero,
 * and leave this instance as it was. IsValid tells whether the new indices land on existing nodes,
 * and the Get methods read the Name and Code attributes at the current indices.
 */
using System;

namespace OBVATO.Unity.Picker
{
    public class LocationInfo
    {
        private LocationParser locationParser;
        public int CountryRegionIndex;
        public int StateIndex;
        public int CityIndex;

        public LocationInfo(LocationParser locationParser, int CountryRegionIndex = 0, int StateIndex = 0,
            int CityIndex = 0)
        {
            this.locationParser = locationParser;
            this.CountryRegionIndex = CountryRegionIndex;
            this.StateIndex = StateIndex;
            this.CityIndex = CityIndex;
        }

        public LocationInfo ChangeCountryRegionIndex(int num)
        {
            // Example: from (2, 3, 4), ChangeCountryRegionIndex(1) gives (3, 0, 0), since the new
            // country has its own state and city lists.
            return new LocationInfo(locationParser, CountryRegionIndex + num);
        }

        public LocationInfo ChangeStateIndex(int num)
        {
            return new LocationInfo(locationParser, CountryRegionIndex, StateIndex + num);
        }

        public LocationInfo ChangeCityIndex(int num)
        {
            return new LocationInfo(locationParser, CountryRegionIndex, StateIndex, CityIndex + num);
        }

        // 返回当前选中的CountryRegion Name 和 Code
        public Tuple<string, string> GetCountryRegion()
        {
            string countryRegionName = locationParser.CountryRegionList[CountryRegionIndex].Attributes["Name"].Value;
            string countryRegionCode = locationParser.CountryRegionList[CountryRegionIndex].Attributes["Code"].Value;
            return new Tuple<string, string>(countryRegionName, countryRegionCode);
        }

        // 返回当前选中的State Name 和 Code
        public Tuple<string, string> GetState()
        {
            // A country with no State children, or a state with no City children, yields two empty
            // strings instead of an index lookup.
            string stateName = "";
            string stateCode = "";
            var StateList = locationParser.CountryRegionList[CountryRegionIndex].SelectNodes("State");
            if (StateList.Count > 0)
            {
                // Assumes StateIndex is within range; IsValid is the check for this.
                var stateNode = StateList[StateIndex];
                if (stateNode.Attributes["Name"] != null)
                    stateName = stateNode.Attributes["Name"].Value;
                if (stateNode.Attributes["Code"] != null)
                    stateCode = stateNode.Attributes["Code"].Value;
            }

            return new Tuple<string, string>(stateName, stateCode);
        }

        public Tuple<string, string> GetCity()
        {
            string cityName = "";
            string cityCode = "";
            var StateList = locationParser.CountryRegionList[CountryRegionIndex].SelectNodes("State");
            if (StateList.Count > 0)
            {
                var cityList = StateList[StateIndex].SelectNodes("City");
                if (cityList.Count > 0)
                {
                    var cityNode = cityList[CityIndex];
                    if (cityNode.Attributes["Name"] != null)
                        cityName = cityNode.Attributes["Name"].Value;
                    if (cityNode.Attributes["Code"] != null)
                        cityCode = cityNode.Attributes["Code"].Value;
                }
            }

            return new Tuple<string, string>(cityName, cityCode);
        }

        public bool IsValid()
        {
            // Indices can go negative after a Change call with a negative step, so negative values
            // are rejected first.
            if (CountryRegionIndex < 0 || StateIndex < 0 || CityIndex < 0)
            {
                return false;
            }

            if (CountryRegionIndex >= locationParser.CountryRegionList.Count)
            {
                return false;
            }

            var StateList = locationParser.CountryRegionList[CountryRegionIndex].SelectNodes("State");
            // A country with no states is valid only at state 0 and city 0, the values the Change
            // methods reset to.
            if (StateList.Count == 0 && StateIndex == 0 && CityIndex == 0)
            {
                return true;
            }

            // Example: with two states, StateIndex 2 fails here.
            if (StateIndex >= StateList.Count)
            {
                return false;
            }

            var cityList = StateList[StateIndex].SelectNodes("City");
            // In the same way, a state with no cities accepts only CityIndex 0.
            if (cityList.Count == 0 && CityIndex == 0)
            {
                return true;
            }

            if (CityIndex >= cityList.Count)
            {
                return false;
            }

            return true;
        }
    }
}
