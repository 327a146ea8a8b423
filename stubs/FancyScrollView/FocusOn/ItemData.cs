// Stand-in for FancyScrollView's FocusOn ItemData (FancyScrollView.FocusOn; the project's modified sample): one
// carousel item, a level's name, icon, text id and language type.
using UnityEngine;

namespace FancyScrollView.FocusOn
{
    public class ItemData
    {
        public string Name { get; }
        public Sprite Icon { get; }
        public string TextId { get; }
        public int LanguageType { get; }

        public ItemData(string name, Sprite icon, string textId, int languageType)
        {
            Name = name;
            Icon = icon;
            TextId = textId;
            LanguageType = languageType;
        }
    }
}
