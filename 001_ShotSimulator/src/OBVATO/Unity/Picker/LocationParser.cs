/*
 * Parses an XML TextAsset whose root element is Location and keeps its CountryRegion child
 * elements, in document order, in CountryRegionList. LocationInfo indexes into that list and reads
 * the State and City elements under each entry.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace OBVATO.Unity.Picker
{
    public class LocationParser
    {
        //存 CountryRegion 标签的节点
        public List<XmlNode> CountryRegionList = new List<XmlNode>();

        public LocationParser(TextAsset xmlFileText)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xmlFileText.text);
            var rootNode = xmlDocument.SelectSingleNode("Location");
            var countryRegionList = rootNode.SelectNodes("CountryRegion");
            for (int i = 0; i < countryRegionList.Count; i++)
            {
                CountryRegionList.Add(countryRegionList[i]);
            }
        }
    }
}
