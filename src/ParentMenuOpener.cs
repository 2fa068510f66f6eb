/*
 * Keeps this object active while the open parent menu is one of the listed menus, or the reverse
 * when activeWhenOpen is false; listed entries that are not parent menus are ignored.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class ParentMenuOpener:MonoBehaviour
{
    [Inject] UIState uiState;
    public Menu[] menus;
    public bool activeWhenOpen = true;

    [Inject]
    private void Init()
    {
        var menuSet = menus.Where(MenuExt.isParentMenu).ToHashSet();

        uiState.ParentMenuOpen
               .Select(m => menuSet.Contains(m) == activeWhenOpen)
               .TakeUntilDestroy(this)
               .DistinctUntilChanged()
               .SubscribeToActive(gameObject);

    }
}
