using System;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    /// <summary>
    /// Known only from its serializer, which keeps these fields.
    /// </summary>
    public class DHEBucketForDinos : DHMonoBehaviour
    {
        [Serializable]
        public class ExceptionScaling
        {
            public Vector3 scaling;
            public DHIdentifierHolder exceptionItem;
            public Vector3 defaultScale;
        }

        public List<ExceptionScaling> exceptions;
        public DHSocket bucket;
    }
}
