// Stand-in for NGUI's UISlider: keeps a 0..1 value, snapped to its steps, and calls onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public int numberOfSteps;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] float mValue = 1f;

    public float value
    {
        get
        {
            if (numberOfSteps > 1)
                return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return mValue;
        }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            if (before != this.value)
                EventDelegate.Execute(onChange);
        }
    }
}
