using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI.InteractionsComponent
{
    /// <summary>
    /// Shows one option of a list at a time; left and right cycle through it.
    /// </summary>
    public class OneItemCarousel : MonoBehaviour
    {
        public Text Label;

        public event Action<string> OnValueChanged;

        private string[] _options = new string[0];

        private int _index;

        public void Setup(string[] options, int selectedIndex)
        {
            _options = options;
            _index = Mathf.Clamp(selectedIndex, 0, Mathf.Max(0, options.Length - 1));
            Show();
        }

        public void SelectLeft()
        {
            Select(-1);
        }

        public void SelectRight()
        {
            Select(1);
        }

        private void Select(int dir)
        {
            if (_options.Length == 0)
                return;
            _index = MathUtils.CycleIndex(_options.Length, _index, dir);
            Show();
            if (OnValueChanged != null)
                OnValueChanged(_options[_index]);
        }

        private void Show()
        {
            Label.text = _options.Length > 0 ? _options[_index] : string.Empty;
        }
    }
}
