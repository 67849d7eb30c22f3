using System;
using System.Collections.Generic;

namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Base
{
    /// <summary>
    /// A category of definitions (positions, teams, skills...) with the definitions that belong
    /// to it.
    /// </summary>
    public class DefinitionCategory : BaseEntity
    {
        /// <summary>
        /// The categories by their stored Category text: each value's name is the text of its row,
        /// so a category is found independently of its ID.
        /// </summary>
        public enum CategoryEnum
        {
            Position,
            Team,
            Gender,
            Skill,
            AssignmentReason,
            CommunicationType,
            PunchReason,
            ShiftCategory,
            TaskCategory,
            FilterType,
            TemplateType,
            ToDoType,
            ToDoStatus,
            SynchronizationAction,
            SynchronizationEntityType,
            ExternalSourceType,
            EmailScheduleTemplate
        }

        private int id;
        private string category = string.Empty;
        private string categoryType = string.Empty;
        private string description = string.Empty;
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        /// <summary>
        /// Filled by DefinitionDataManager; changes to the list do not mark the category dirty.
        /// </summary>
        private List<Definition> definitions = new List<Definition>();

        public DefinitionCategory()
        {
            this.SetDefaults();
            this.IsDirty = false;
        }

        /// <summary>
        /// Copies the fields and a clone of each definition, so the copy shares nothing with the
        /// cached category.
        /// </summary>
        public DefinitionCategory Clone()
        {
            DefinitionCategory clone = new DefinitionCategory()
            {
                ID = this.id,
                Category = this.category,
                CategoryType = this.categoryType,
                Description = this.description,
                DateCreated = this.dateCreated,
                LastUpdated = this.lastUpdated
            };
            foreach (Definition definition in this.definitions)
            {
                clone.Definitions.Add(definition.Clone());
            }
            clone.IsDirty = false;
            return clone;
        }

        /// <summary>
        /// Orders the definitions by DisplayOrder, then by Description.
        /// </summary>
        public void Sort()
        {
            this.definitions.Sort(delegate(Definition a, Definition b)
            {
                int result = a.DisplayOrder.CompareTo(b.DisplayOrder);
                return (result != 0) ? result : string.Compare(a.Description, b.Description, StringComparison.CurrentCulture);
            });
        }

        #region Properties

        public int ID
        {
            get { return this.id; }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The category name, e.g. "Position"; CategoryCode is derived from it.
        /// </summary>
        public string Category
        {
            get { return this.category; }
            set
            {
                if (this.category != value)
                {
                    this.category = value;
                    IsDirty = true;
                }
            }
        }

        public string CategoryType
        {
            get { return this.categoryType; }
            set
            {
                if (this.categoryType != value)
                {
                    this.categoryType = value;
                    IsDirty = true;
                }
            }
        }

        public string Description
        {
            get { return this.description; }
            set
            {
                if (this.description != value)
                {
                    this.description = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime DateCreated
        {
            get { return this.dateCreated; }
            set
            {
                if (this.dateCreated != value)
                {
                    this.dateCreated = value;
                    IsDirty = true;
                }
            }
        }

        public DateTime LastUpdated
        {
            get { return this.lastUpdated; }
            set
            {
                if (this.lastUpdated != value)
                {
                    this.lastUpdated = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The enum value whose name equals the Category text exactly (case-sensitive; numbers are
        /// not accepted). Text that names no value gives (CategoryEnum)(-1), which lies outside the
        /// enum and so never equals a real category.
        /// </summary>
        public CategoryEnum CategoryCode
        {
            get
            {
                if (this.category != null && Enum.IsDefined(typeof(CategoryEnum), this.category))
                {
                    return (CategoryEnum)Enum.Parse(typeof(CategoryEnum), this.category);
                }
                return (CategoryEnum)(-1);
            }
        }

        public List<Definition> Definitions
        {
            get { return this.definitions; }
        }

        #endregion

        public override string ToString()
        {
            return string.Format("{0}", this.description);
        }
    }
}
