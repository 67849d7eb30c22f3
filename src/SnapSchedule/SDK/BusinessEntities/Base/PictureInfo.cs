using System;
using System.Drawing;
using System.Drawing.Imaging;

using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Base
{
    /// <summary>
    /// Represents a picture.
    /// </summary>
    public class PictureInfo : BaseEntity
    {
        #region Common Members

        // common private data
        private int id;
        private Image picture;
        /// <summary>
        /// A public field outside dirty tracking. Clone and CopyNew do not carry it, so copies
        /// start with false.
        /// </summary>
        public bool IsLoaded;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        /// <summary>
        /// Construct a new <see cref="PictureInfo"/> object.
        /// </summary>
        public PictureInfo()
        {
            // initialize members to default values
            this.id = 0;
            this.picture = null;
            this.dateCreated = DateTime.Today;
            this.lastUpdated = DateTime.Today;

            // call the method that overrides the values that can change by region
            this.SetDefaults();

            // return dirty state to false
            this.IsDirty = false;
        }

        /// <summary>
        /// Construct the <see cref="PictureInfo"/> object to represent the picture with the specified id.
        /// </summary>
        /// <param name="id">The picture id.</param>
        public PictureInfo(int id)
            : this()
        {
            this.id = id;

            // return dirty state to false
            this.IsDirty = false;
        }

        /// <summary>
        /// Constructed the <see cref="PictureInfo"/> object to represent the picture with specific member values.
        /// </summary>
        public PictureInfo(int id, Image picture, DateTime dateCreated, DateTime lastUpdated)
            : this()
        {
            this.id = id;
            this.picture = picture;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            // return dirty state to false
            this.IsDirty = false;
        }

        /// <summary>
        /// Return a clone of this <see cref="PictureInfo"/> object with the same member values.
        /// </summary>
        public new PictureInfo Clone()
        {
            // The Image is shared by reference, not copied. IsDirty = false comes last in the
            // initializer so that it clears the flag the earlier setters raised.
            return new PictureInfo()
            {
                ID = this.id,
                Picture = this.picture,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                IsDirty = false
            };
        }

        /// <summary>
        /// Return a copy of this <see cref="PictureInfo"/> object with new identities when persisted.
        /// </summary>
        public new PictureInfo CopyNew()
        {
            // Same as Clone except ID 0, which marks the copy as new when persisted. The Image
            // instance is still shared.
            return new PictureInfo()
            {
                ID = 0,
                Picture = this.picture,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated,
                IsDirty = false
            };
        }

        /// <summary>
        /// Gets or sets the picture id.
        /// </summary>
        public int ID
        {
            get { return this.id; }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the picture.
        /// </summary>
        public Image Picture
        {
            get { return this.picture; }
            set
            {
                // Reference comparison, so assigning the same Image instance does not raise the
                // dirty flag.
                if (this.picture != value)
                {
                    this.picture = value;
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the date this object was created.
        /// </summary>
        public DateTime DateCreated
        {
            get { return dateCreated; }
            set
            {
                if (dateCreated != value)
                {
                    dateCreated = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the date this object was last updated.
        /// </summary>
        public DateTime LastUpdated
        {
            get { return lastUpdated; }
            set
            {
                if (lastUpdated != value)
                {
                    lastUpdated = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Indicates whether or not this object contains unsaved changes.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                // Only the base flag is used, since a picture owns no child entities.
                bool result = base.IsDirty;
                return result;
            }
        }

        /// <summary>
        /// Return a string that represents the current picture.
        /// </summary>
        public override string ToString()
        {
            string text = string.Empty;
            return text;
        }

        #endregion
    }
}
