//IDecrementable.cs
//This interface is used to put an object in 'IDecrementable'
//that mean the object can be decremented

using UnityEngine;

namespace ProgressBar.Utils
{
    /// <summary>
    /// dec is in percent points. ProgressRadialBehaviour floors the result at 0%.
    /// </summary>
    public interface IDecrementable
    {
        void DecrementValue(float dec);
    }
}
