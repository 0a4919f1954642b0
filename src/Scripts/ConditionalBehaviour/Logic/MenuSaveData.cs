/*
 * A serializable record of the open menu and the selected index in each list. ReInit resets the
 * menu to Main and every index to -1, meaning nothing is selected, and the constructor calls it.
 */
using UnityEngine;

[System.Serializable]
public class MenuSaveData
{
  public enum Menu
  {
    Main,
    Messages,
    Inventory,
    Map,
    Animals,
    Flowers,
    Paintings,
    SingleMessage
  }

  public Menu linkCurrentMenu;
  public int linkCurrentMission;
  public int linkCurrentInventory;
  public int linkCurrentAnimal;
  public int linkCurrentFlower;
  public int linkCurrentPainting;

  public MenuSaveData ()
  {
    ReInit();
  }
  	
  public void ReInit ()
  {
    linkCurrentMenu = Menu.Main;

    linkCurrentMission = -1;
    linkCurrentInventory = -1;
    linkCurrentAnimal = -1;
    linkCurrentFlower = -1;
    linkCurrentPainting = -1;
  }
} 
