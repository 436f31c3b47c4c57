/*
 * Plays the opening or the ending: each start shows its screen, and after opTime or edTime
 * seconds, through Invoke, hides it and calls GameManager.EndOped with true for the opening or
 * false for the ending.
 */
using UnityEngine;

//オープニング・エンディング
public class OpEd : MonoBehaviour
{
    [SerializeField]
    GameObject opScreen; //オープニング画面
    [SerializeField]
    GameObject edScreen; //エンディング画面
    [SerializeField]
    float opTime = 10f; //オープニングの長さ
    [SerializeField]
    float edTime = 10f; //エンディングの長さ

    public void OpStart()
    {
        opScreen.SetActive(true);
        Invoke("OpEnd", opTime);
    }

    public void EdStart()
    {
        edScreen.SetActive(true);
        Invoke("EdEnd", edTime);
    }

    void OpEnd()
    {
        opScreen.SetActive(false);
        GameManager.Instance.EndOped(true);
    }

    void EdEnd()
    {
        edScreen.SetActive(false);
        GameManager.Instance.EndOped(false);
    }
}
