/*
 * Shows or hides its GameObject from one bool property of MenuController, inverted when reverse is
 * set. Start reads the current value, and later changes arrive through OnPropertyChanged.
 */
using UnityEngine;

public class UIEnable : MonoBehaviour
{
    public UIPropertyType property;
    public bool reverse;

    private bool active; 

    void Start()
    {
        init();
        addListener();
    }
    /// <summary>
    /// The listener is removed only on destroy, so a hidden object keeps listening and can show
    /// itself again.
    /// </summary>
    void OnDestroy ()
    {
        removeListener();
    }

    void addListener()
    {
        MenuController.OnPropertyChanged += onPropertyChanged;
    }
    void removeListener()
    {
        MenuController.OnPropertyChanged -= onPropertyChanged;
    }

    void init()
    {
        object obj = MenuController.GetInstance().GetProperty(property);
        active = reverse ? !(bool)obj : (bool)obj;
        gameObject.SetActive(active);
    }

    void onPropertyChanged(UIPropertyType type, object obj)
    {
        if (type != property)
        {
            return;
        }
        if (!(obj is bool))
        {
            Debug.LogError("value mismatch for type: " + type.ToString() + ", expecting bool");
            return;
        }
        active = reverse ? !(bool)obj : (bool)obj;
        gameObject.SetActive(active);
    }
}
