/*
 * Options screen that shows either the mobile or the desktop button set. It drives keyboard and
 * gamepad navigation through a UiMenuHandler every frame, and raises ListenOnClose whenever it is
 * disabled.
 */
using Cat.LogSystem;
using Cat.PlataformUtils;
using UnityEngine;
using UnityEngine.UI;

public class OptionsScreen : MonoBehaviour
{
    private static readonly CatLog<OptionsScreen> Log = new CatLog<OptionsScreen>();

    [SerializeField]
    private GameObject _standaloneBtns;
    [SerializeField]
    private GameObject _mobileBtns;
    [SerializeField]
    private UiMenuData _menuData;
    private UiMenuHandler _menuHandler;

    public delegate void OnClose();
    public event OnClose ListenOnClose;

    private Button[] allMobileButtons;

    private void OnEnable()
    {
        _mobileBtns.SetActive(PlatformUtils.IsMobileBuild);
        _standaloneBtns.SetActive(!PlatformUtils.IsMobileBuild);

        // The handler is created on the first enable, and its constructor already selects item 0.
        // Later enables put the cursor back on item 0 without a sound.
        if (_menuHandler != null)
        {
            _menuHandler.SelectMenuItem(0, false);
        }
        else
        {
            _menuHandler = new UiMenuHandler(_menuData);
        }

        // Collected on each enable so that ToggleOptionsMenuVisibility can lock or unlock the
        // mobile buttons.
        allMobileButtons = _mobileBtns.GetComponentsInChildren<Button>();
    }

    private void OnDisable()
    {
        if (ListenOnClose != null)
        {
            ListenOnClose();
        }
    }

    private void Update()
    {
        _menuHandler.HandleInput();
    }

    public void ResumeGame()
    {
        Singleton<GameManager>.instance.UIManager.ResumeGame();
    }

    public void ToggleOptionsMenuVisibility(bool active)
    {
        gameObject.SetActive(active);

        // The array is empty until OnEnable has run, so this step is skipped before the first
        // enable.
        if (allMobileButtons != null)
        {
            foreach (var btn in allMobileButtons)
            {
                if (btn != null)
                {
                    btn.interactable = active;
                }
            }
        }
    }
}
