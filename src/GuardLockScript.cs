/*
 * Clicking this object asks Lua to show the battle alert "Error40".
 */
using UnityEngine;
using Bow.LuaToCS;

public class GuardLockScript : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    private void OnMouseDown()
    {
        LuaToCSFunction.CallToLuaFunction("ShowBattleAlertInfo", "Error40");
    }
}
