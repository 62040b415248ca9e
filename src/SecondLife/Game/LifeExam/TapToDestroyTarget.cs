using System;
using UnityEngine;
using UnityEngine.UI;

namespace SecondLife.Game.LifeExam
{
    /// <summary>
    /// 点击销毁
    /// A bubble of the exam's game that a tap pops: the tap (its Button) runs OnCustomDestroy with the bubble and
    /// destroys it.
    /// </summary>
    public class TapToDestroyTarget : MonoBehaviour
    {
        public Action<GameObject> OnCustomDestroy;

        private void Awake()
        {
            var button = gameObject.GetComponent<Button>() ?? gameObject.AddComponent<Button>();
            button.onClick.AddListener(() =>
            {
                OnCustomDestroy?.Invoke(gameObject);
                Destroy(gameObject);
            });
        }
    }
}
