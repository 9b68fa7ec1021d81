// Stand-in for MRTK's (Mixed Reality Toolkit, HoloLens device toolkit) InteractableEvent, written from the project's calls.
using System;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    /// <summary>
    /// One entry of <see cref="Interactable.InteractableEvents"/>: setting <see cref="ReceiverType"/>
    /// creates a <see cref="Receiver"/> of that type. The type is kept by name, as Unity serializes it,
    /// so a copy made by Instantiate gets its own new receiver of the same type.
    /// </summary>
    [Serializable]
    public class InteractableEvent
    {
        [SerializeField] private string receiverTypeName;
        private ReceiverBase receiver;

        public Type ReceiverType
        {
            get { return receiverTypeName == null ? null : Type.GetType(receiverTypeName); }
            set
            {
                receiverTypeName = value == null ? null : value.AssemblyQualifiedName;
                receiver = value == null ? null : (ReceiverBase)Activator.CreateInstance(value);
            }
        }

        public ReceiverBase Receiver
        {
            get
            {
                if (receiver == null && receiverTypeName != null)
                {
                    receiver = (ReceiverBase)Activator.CreateInstance(ReceiverType);
                }
                return receiver;
            }
        }
    }
}
