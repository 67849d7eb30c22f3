/*
 * Base entity holding two flags, a dirty flag and a deletion mark, both false on construction;
 * Validate returns true and SetDefaults does nothing unless a subclass overrides them.
 */
using System;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Base
{
    [Serializable()]
    public class BaseEntity
    {
        public BaseEntity()
        {
            this.isDirty = false;
            this.markedForDeletion = false;
        }

        public BaseEntity(int id) : this()
        {
        }

        public virtual bool Validate()
        {
            return true;
        }

        protected virtual void SetDefaults()
        {
        }

        private bool isDirty;
        public virtual bool IsDirty
        {
            get
            {
                return isDirty;
            }
            set
            {
                isDirty = value;
            }
        }

        private bool markedForDeletion;
        public bool MarkedForDeletion
        {
            get
            {
                return markedForDeletion;
            }
            set
            {
                // Only a real change marks the entity dirty; setting the same value again leaves
                // IsDirty untouched, and because IsDirty is virtual an override runs here.
                if (markedForDeletion != value)
                {
                    markedForDeletion = value;
                    IsDirty = true;
                }
            }
        }
    }
}
