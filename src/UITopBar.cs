using UnityEngine;

public class UITopBar : UICore
{
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
