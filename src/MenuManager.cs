/*
 * Keeps one menu open at a time: ShowMenu closes the current menu, if any, before opening the new
 * one. Start opens the initially assigned menu.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    public Menu CurrentMenu;
    
    public void Start()
    {
        ShowMenu(CurrentMenu);
    }

    public void ShowMenu(Menu menu)
    {
        if (CurrentMenu != null)
        {
            CurrentMenu.Close();    
        }
        
        CurrentMenu = menu;
        
        if (CurrentMenu != null)
        {
            CurrentMenu.Open();    
        }
    }
}
