/*
 * Keyboard and gamepad navigation for the UiMenuItems held in UiMenuData, polled from an owner's
 * Update. Each call takes at most one action: it resumes the game on Pause, runs the cancel item,
 * lets the selected item consume the input, or moves the cursor up or down past inactive items. A
 * shared timestamp blocks input for 0.1 s after a selection or a confirm press. Mobile builds skip
 * input.
 */
using Cat.PlataformUtils;
using UnityEngine;

public class UiMenuHandler
{
    /// <summary>
    /// Static, so the 0.1 s gap is shared by every instance.
    /// </summary>
    static float _lastBtnPress = -1.0f;

    private int _menuItemIndex = 0;
    private UiMenuData _menuData;

    public UiMenuHandler(UiMenuData menuData)
    {
        _menuData = menuData;

        // When item 0 is active, this also stamps the press time, so input is ignored for the
        // first 0.1 s.
        SelectMenuItem(0, false);
    }

    public void HandleInput()
    {
        if (PlatformUtils.IsMobileBuild)
        {
            return;
        }

        if (Time.unscaledTime - _lastBtnPress < 0.1f)
        {
            return;
        }

        // Pause without Confirm resumes only when a GameManager exists. Otherwise the same press
        // falls to the next branch and runs the cancel item.
        if (Singleton<ApplicationManager>.instance.Input.Pause.WasPressed
            && !Singleton<ApplicationManager>.instance.Input.Confirm.WasPressed
            && Singleton<GameManager>.instance != null)
        {
            Singleton<GameManager>.instance.UIManager.ResumeGame();
        }
        else if (Singleton<ApplicationManager>.instance.Input.Cancel.WasPressed
                 || (Singleton<ApplicationManager>.instance.Input.Pause.WasPressed
                     && !Singleton<ApplicationManager>.instance.Input.Confirm.WasPressed))
        {
            _menuData.CancelMenuItem.ForceExecute(_menuData.menuConfirmClip);
        }
        else if (_menuData.MenuItems[_menuItemIndex].UpdateItem())
        {
            // Play menu confirm sound
            Singleton<SoundManager>.instance.PlayAndDestroy(_menuData.menuConfirmClip);
        }
        else
        {
            // Vertical moves need Up or Down strictly stronger than Left and Right, so diagonal
            // input decides by the dominant axis.
            float lrMovement = Mathf.Max(Singleton<ApplicationManager>.instance.Input.Left.Value, Singleton<ApplicationManager>.instance.Input.Right.Value);

            if ((Singleton<ApplicationManager>.instance.Input.Up.WasPressed && Singleton<ApplicationManager>.instance.Input.Up.Value > lrMovement) ||
                (Singleton<ApplicationManager>.instance.Input.Down.WasPressed && Singleton<ApplicationManager>.instance.Input.Down.Value > lrMovement))
            {
                int dir = Singleton<ApplicationManager>.instance.Input.Up.WasPressed ? -1 : 1;

                SelectItem(_menuItemIndex, dir);
            }
            else
            {
                if (Singleton<ApplicationManager>.instance.Input.Confirm.WasPressed)
                {
                    // A confirm press that the item did not consume still starts the 0.1 s gap.
                    _lastBtnPress = Time.unscaledTime;
                }
            }
        }
    }

    private void SelectItem(int itemIndex, int dir)
    {
        itemIndex = MathUtils.CycleIndex(_menuData.MenuItems.Length, itemIndex, dir);

        // Inactive items are skipped by recursing in the same direction until an active one
        // accepts the selection.
        if (SelectMenuItem(itemIndex, true) == false)
        {
            SelectItem(itemIndex, dir);
        }
    }

    public bool SelectMenuItem(int cursorIndex, bool playAudio)
    {
        if (!_menuData.MenuItems[cursorIndex].gameObject.activeInHierarchy)
        {
            return false;
        }

        int lastCursorIndex = _menuItemIndex;

        // The previous item's arrow is hidden before the new one is shown, even when both indexes
        // are the same.
        if (lastCursorIndex != -1)
        {
            _menuData.MenuItems[lastCursorIndex].DeselectItem();
        }

        _menuData.MenuItems[cursorIndex].SelectItem();

        if (playAudio)
        {
            Singleton<SoundManager>.instance.PlayAndDestroy(_menuData.menuSelectionClip);
        }

        _lastBtnPress = Time.unscaledTime;

        _menuItemIndex = cursorIndex;

        return true;
    }
}
