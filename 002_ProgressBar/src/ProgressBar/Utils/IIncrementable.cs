//IIncrementable.cs
//This interface is used to put an object in 'IIncrementable'
//that mean the object can be incremented

using UnityEngine;

namespace ProgressBar.Utils
{
    /// <summary>
    /// inc is in percent points. ProgressRadialBehaviour caps the result at 100%.
    /// </summary>
    public interface IIncrementable {
        void IncrementValue (float inc);
    }
}
