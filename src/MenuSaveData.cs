/*
 * Serializable holder for three link-menu selection indices; construction and ReInit both set the
 * menu to 0 and the mission and inventory to -1.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MenuSaveData : System.Object
{
    public int linkCurrentMenu;
    public int linkCurrentMission;
    public int linkCurrentInventory;


    public MenuSaveData()
    {
        ReInit();
    }

    public void ReInit()
    {
        linkCurrentMenu = 0;
        linkCurrentMission = -1;
        linkCurrentInventory = -1;
    }

}
