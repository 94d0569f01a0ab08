/*
 * A WeakReference whose Target property is typed as T. The property hides the base one with new,
 * so code holding it as a plain WeakReference still sees an object Target. Reading it after
 * collection gives null.
 */
using System;
using System.Runtime.Serialization;

namespace GUIAssayDesign
{
    [Serializable()]
    public class TypedWeakReference<T> : WeakReference where T : class
    {
        public TypedWeakReference(T target) : base(target)
        {

        }

        public TypedWeakReference(T target, bool trackResurrection) : base(target, trackResurrection) { }

        /// <summary>
        /// Deserialisation constructor; WeakReference is ISerializable, so the serializer calls
        /// this to rebuild an instance.
        /// </summary>
        protected TypedWeakReference(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public new T Target
        {
            get
            {
                return (T)base.Target;
            }

            set
            {
                base.Target = value;
            }
        }
    }
}
