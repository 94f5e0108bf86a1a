/*
 * Makes a group of tabs show one content object at a time. The static CurrentlyOpened holds the
 * open tab for all instances. Setting it to a new tab hides the previous tab's Child and shows the
 * new one, and setting the same tab again does nothing. A tab whose Child starts active claims the
 * slot in Start.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Extensions
{
    [RequireComponent(typeof(tk2dUIItem))]
    public class Tab : MonoBehaviour {

        public static Tab CurrentlyOpened
        {
            get
            {
                return _currentlyOpened;
            }
            private set
            {
                if (_currentlyOpened != value)
                {
                    if (_currentlyOpened != null)
                    {
                        _currentlyOpened.Child.gameObject.SetActive(false);
                    }
                    _currentlyOpened = value;
                    value.Child.SetActive(true);
                }
            }
        }

        private static Tab _currentlyOpened;

        public GameObject Child;

        void Start()
        {
            if (Child.activeSelf)
            {
                CurrentlyOpened = this;
            }
            GetComponent<tk2dUIItem>().OnClick += () =>
            {
                CurrentlyOpened = this;
            };
        }

    }

}
