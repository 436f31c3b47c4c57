/*
 * Each stage's root keeps which wall faces the player; a turn changes the index at once and, after
 * moveTime, calls GameManager.MoveComp, while OnComp shows only the facing wall. It also shows
 * elapsed time while the timer frame is active.
 */
using UnityEngine;

//ステージのギミック（各ステージシーンのルート）
public class Gimmicks : MonoBehaviour
{
    [SerializeField]
    GameObject[] walls; //壁（回る順）
    [SerializeField]
    int wallNum = 0; //向いている壁
    [SerializeField]
    float moveTime = 0.5f; //移動の長さ
    float startTime; //経過時間の開始時刻

    void Start()
    {
        GameManager.Instance.gimmicks = this;
    }

    void Update()
    {
        //経過時間表示（ステージ12）
        if (GameManager.Instance.timeFrame.activeSelf)
        {
            int t = (int)(Time.time - startTime);
            // For example, 61 seconds gives 1:01.
            GameManager.Instance.timeLable.text = t / 60 + ":" + (t % 60).ToString("00");
        }
    }

    public void OnNext()
    {
        wallNum = (wallNum + 1) % walls.Length;
        Invoke("MoveEnd", moveTime);
    }

    public void OnPrev()
    {
        // Adding walls.Length keeps the value non-negative: from wall 0 of 4, (0+4-1)%4 = 3.
        wallNum = (wallNum + walls.Length - 1) % walls.Length;
        Invoke("MoveEnd", moveTime);
    }

    public void OnBack()
    {
        Invoke("MoveEnd", moveTime);
    }

    void MoveEnd()
    {
        GameManager.Instance.MoveComp();
    }

    //移動終了：向いている壁だけ表示
    public void OnComp(bool near)
    {
        for (int i = 0; i < walls.Length; i++)
            walls[i].SetActive(i == wallNum);
    }

    public void StoryEnd()
    {
        startTime = Time.time;
    }
}
