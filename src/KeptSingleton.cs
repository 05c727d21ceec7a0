/*
 * A generic base that keeps the first instance of each T across scene loads and destroys any later
 * ones.
 */
using UnityEngine;

/// <summary>
/// 常驻单例：第一个实例保留并跨场景常驻，重复生成的销毁自己
/// </summary>
public class KeptSingleton<T> : MonoBehaviour where T : KeptSingleton<T>
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        // Each T has its own static Instance. The first Awake claims it, and later copies destroy
        // their whole GameObject, other components included.
        if (Instance == null)
        {
            Instance = (T)this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
