/*
 * Declares an empty attribute with no members or data, so it can only serve as a marker.
 */
using System;

namespace TORSATRA.Framework.SDK
    {
    class PreventObfuscation : Attribute
        {
        #region Constructor

        public PreventObfuscation()
            {
            }

        #endregion
        }
    }
