/*
 * On click, tries to buy energy and closes the current menu view only when the purchase succeeds.
 */
using UnityEngine;

public class BuyEnergyButton : MonoBehaviour {


    void Awake()
    {
       
    }

    void OnClick()
    {
        if ( PurchaseController.GetInstance().tryBuyEnergy() )
            MenuController.GetInstance().PopView();
    }
}
