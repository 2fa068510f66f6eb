/*
 * A ReactiveProperty of BigDouble under a non-generic class name, with empty and initial-value
 * constructors.
 */
using System;
using UniRx;

namespace Big
{
    [Serializable]
    public class BigDoubleReactiveProperty : ReactiveProperty<BigDouble>
    {
        public BigDoubleReactiveProperty() { }
        public BigDoubleReactiveProperty(BigDouble initialValue) : base(initialValue) { }
    }
}
