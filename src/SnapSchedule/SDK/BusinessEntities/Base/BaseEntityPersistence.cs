/*
 * Base class for persistence types. Its only member is a virtual flag that returns true unless a
 * derived class overrides it.
 */
using TORSATRA.Framework.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessRules;
using TORSATRA.SnapSchedule.SDK.Schema;



namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Base
    {
    internal class BaseEntityPersistence
        {
        #region Properties

        protected virtual bool UseDictionary
            {
            get
                {
                return true;
                }
            }

        #endregion
        }
    }
