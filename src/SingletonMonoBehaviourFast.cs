/*
 * Gives each subclass a static Instance that finds the scene's T lazily and searches again once
 * the cached one is destroyed.
 */
using UnityEngine;

//シーンに一つだけあるコンポーネント
public class SingletonMonoBehaviourFast<T> : MonoBehaviour where T : SingletonMonoBehaviourFast<T>
{
    static T instance;

    public static T Instance
    {
        get
        {
            //破棄されていたら探し直す
            if (instance == null)
                instance = FindObjectOfType<T>();
            return instance;
        }
    }
}
