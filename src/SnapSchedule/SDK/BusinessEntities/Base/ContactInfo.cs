/*
 * Holds a person's or business's name, address, phone numbers, email and contact-preference flags,
 * along with a Definition for the communication type and created/updated dates, and tracks whether
 * any of it has changed. Each property setter writes its field and raises IsDirty only when the
 * new value differs from the old one. The constructors write fields directly and finish with
 * IsDirty = false, so a freshly built object starts with its base flag clear. Clone and CopyNew
 * build a new instance through the property setters, give it the result of Definition.Clone, and
 * then clear the flag. The IsDirty getter also takes in the nested Definition's own dirty state.
 */
namespace TORSATRA.SnapSchedule.SDK.BusinessEntities.Base
{
    using System;

    public class ContactInfo : BaseEntity
    {
        #region Private Instance Variables

        /// <summary>
        /// Zero is the value the constructors use unless an id is passed in, and the value CopyNew
        /// gives its copies.
        /// </summary>
        private int id;
        /// <summary>
        /// String fields start empty rather than null, so a new contact has no null text; the
        /// setters themselves still accept null.
        /// </summary>
        private string lastName = string.Empty;
        private string firstName = string.Empty;
        private string middleName = string.Empty;
        private string salutation = string.Empty;
        private string nameSuffix = string.Empty;
        private string businessName = string.Empty;
        private string address = string.Empty;
        private string city = string.Empty;
        private string state = string.Empty;
        private string postalCode = string.Empty;
        private string countryCode = string.Empty;
        private string mailingAddress = string.Empty;
        private string homePhone = string.Empty;
        private string workPhone = string.Empty;
        private string mobilePhone = string.Empty;
        private string otherPhone = string.Empty;
        private string fax = string.Empty;
        private string emailAddress = string.Empty;
        private bool doNotFax;
        private bool doNotPhone;
        private bool doNotEmail;
        private bool doNotBulkEmail;
        private bool doNotPostalMail;
        private bool doNotBulkPostalMail;
        /// <summary>
        /// Holds whatever reference the caller passed to a constructor or to CommunicationType.
        /// Copies made by Clone and CopyNew get the result of Definition.Clone instead of this
        /// reference.
        /// </summary>
        private Definition communicationType;
        /// <summary>
        /// DateTime.Today is the local date with a midnight time, so both dates carry no time of
        /// day until a caller sets one.
        /// </summary>
        private DateTime dateCreated = DateTime.Today;
        private DateTime lastUpdated = DateTime.Today;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds an empty contact that owns a Definition it creates itself.
        /// </summary>
        public ContactInfo()
        {
            id = 0;
            lastName = string.Empty;
            firstName = string.Empty;
            middleName = string.Empty;
            salutation = string.Empty;
            nameSuffix = string.Empty;
            businessName = string.Empty;
            address = string.Empty;
            city = string.Empty;
            state = string.Empty;
            postalCode = string.Empty;
            countryCode = string.Empty;
            mailingAddress = string.Empty;
            homePhone = string.Empty;
            workPhone = string.Empty;
            mobilePhone = string.Empty;
            otherPhone = string.Empty;
            fax = string.Empty;
            emailAddress = string.Empty;
            doNotFax = false;
            doNotPhone = false;
            doNotEmail = false;
            doNotBulkEmail = false;
            doNotPostalMail = false;
            doNotBulkPostalMail = false;
            // The parameterless path never leaves communicationType null, unlike the Definition
            // overload, which stores whatever it is given.
            communicationType = new Definition();
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;

            // SetDefaults runs after every field has its starting value, so anything it assigns
            // wins over the lines above. Because the flag is reset on the next line, nothing
            // SetDefaults changes leaves the base flag raised.
            SetDefaults();
            IsDirty = false;
        }

        /// <summary>
        /// Starts from the same state as the parameterless constructor, except that it keeps the
        /// given Definition by reference instead of creating one. A null argument is stored as is.
        /// The IsDirty getter tolerates that, but Clone and CopyNew call Clone on it and so need it
        /// to be non-null.
        /// </summary>
        public ContactInfo(Definition communicationType)
        {
            id = 0;
            lastName = string.Empty;
            firstName = string.Empty;
            middleName = string.Empty;
            salutation = string.Empty;
            nameSuffix = string.Empty;
            businessName = string.Empty;
            address = string.Empty;
            city = string.Empty;
            state = string.Empty;
            postalCode = string.Empty;
            countryCode = string.Empty;
            mailingAddress = string.Empty;
            homePhone = string.Empty;
            workPhone = string.Empty;
            mobilePhone = string.Empty;
            otherPhone = string.Empty;
            fax = string.Empty;
            emailAddress = string.Empty;
            doNotFax = false;
            doNotPhone = false;
            doNotEmail = false;
            doNotBulkEmail = false;
            doNotPostalMail = false;
            doNotBulkPostalMail = false;
            this.communicationType = communicationType;
            dateCreated = DateTime.Today;
            lastUpdated = DateTime.Today;

            SetDefaults();
            IsDirty = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor, then writes the field rather than the ID
        /// property, so the id is stored without going through the change check.
        /// </summary>
        public ContactInfo(int id) : this()
        {
            this.id = id;
            IsDirty = false;
        }

        /// <summary>
        /// The parameterless constructor runs first, creating a Definition and calling SetDefaults.
        /// Every field is then overwritten from the arguments, so none of those starting values
        /// remain.
        /// </summary>
        public ContactInfo(int id, string lastName, string firstName, string middleName,
            string salutation, string nameSuffix, string businessName, string address,
            string city, string state, string postalCode, string countryCode,
            string mailingAddress, string homePhone, string workPhone, string mobilePhone,
            string otherPhone, string fax, string emailAddress,
            bool doNotFax, bool doNotPhone, bool doNotEmail, bool doNotBulkEmail,
            bool doNotPostalMail, bool doNotBulkPostalMail, Definition communicationType,
            DateTime dateCreated, DateTime lastUpdated) : this()
        {
            // These are direct field writes, so they bypass the setters' change checks and none of
            // them raises IsDirty.
            this.id = id;
            this.lastName = lastName;
            this.firstName = firstName;
            this.middleName = middleName;
            this.salutation = salutation;
            this.nameSuffix = nameSuffix;
            this.businessName = businessName;
            this.address = address;
            this.city = city;
            this.state = state;
            this.postalCode = postalCode;
            this.countryCode = countryCode;
            this.mailingAddress = mailingAddress;
            this.homePhone = homePhone;
            this.workPhone = workPhone;
            this.mobilePhone = mobilePhone;
            this.otherPhone = otherPhone;
            this.fax = fax;
            this.emailAddress = emailAddress;
            this.doNotFax = doNotFax;
            this.doNotPhone = doNotPhone;
            this.doNotEmail = doNotEmail;
            this.doNotBulkEmail = doNotBulkEmail;
            this.doNotPostalMail = doNotPostalMail;
            this.doNotBulkPostalMail = doNotBulkPostalMail;
            // Replaces the Definition made by the chained constructor; a null argument is kept as
            // null.
            this.communicationType = communicationType;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            IsDirty = false;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a copy that keeps the same ID and every other value, but holds the result of
        /// Definition.Clone rather than this object's Definition reference.
        /// </summary>
        public ContactInfo Clone()
        {
            // The constructor first stores this object's Definition reference. The initializer's
            // property setters then run in the listed order, and each value that differs raises
            // IsDirty. CommunicationType then swaps in the cloned Definition. IsDirty = false is
            // listed last so that it clears everything the earlier setters raised. The copy's
            // IsDirty can still read true if the cloned Definition reports itself dirty.
            return new ContactInfo(communicationType)
            {
                //Base Values
                ID = id,
                LastName = lastName,
                FirstName = firstName,
                MiddleName = middleName,
                Salutation = salutation,
                NameSuffix = nameSuffix,
                BusinessName = businessName,
                Address = address,
                City = city,
                State = state,
                PostalCode = postalCode,
                CountryCode = countryCode,
                MailingAddress = mailingAddress,
                HomePhone = homePhone,
                WorkPhone = workPhone,
                MobilePhone = mobilePhone,
                OtherPhone = otherPhone,
                Fax = fax,
                EmailAddress = emailAddress,
                DoNotFax = doNotFax,
                DoNotPhone = doNotPhone,
                DoNotEmail = doNotEmail,
                DoNotBulkEmail = doNotBulkEmail,
                DoNotPostalMail = doNotPostalMail,
                DoNotBulkPostalMail = doNotBulkPostalMail,
                CommunicationType = communicationType.Clone(),
                DateCreated = dateCreated,
                LastUpdated = lastUpdated,
                IsDirty = false
            };
        }

        /// <summary>
        /// Works like Clone, except that the copy's ID is 0 while DateCreated and LastUpdated keep
        /// the source's values. Example: copying a contact with ID 42 yields a contact with the
        /// same names, phones and flags but ID 0.
        /// </summary>
        public ContactInfo CopyNew()
        {
            return new ContactInfo(communicationType)
            {
                //Base Values
                ID = 0,
                LastName = lastName,
                FirstName = firstName,
                MiddleName = middleName,
                Salutation = salutation,
                NameSuffix = nameSuffix,
                BusinessName = businessName,
                Address = address,
                City = city,
                State = state,
                PostalCode = postalCode,
                CountryCode = countryCode,
                MailingAddress = mailingAddress,
                HomePhone = homePhone,
                WorkPhone = workPhone,
                MobilePhone = mobilePhone,
                OtherPhone = otherPhone,
                Fax = fax,
                EmailAddress = emailAddress,
                DoNotFax = doNotFax,
                DoNotPhone = doNotPhone,
                DoNotEmail = doNotEmail,
                DoNotBulkEmail = doNotBulkEmail,
                DoNotPostalMail = doNotPostalMail,
                DoNotBulkPostalMail = doNotBulkPostalMail,
                CommunicationType = communicationType.Clone(),
                DateCreated = dateCreated,
                LastUpdated = lastUpdated,
                IsDirty = false
            };
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Every property below follows one pattern: the setter compares with the current field
        /// and, only on a difference, stores the value and sets IsDirty. Assigning the current
        /// value again leaves the flag as it was. Example: with ID 5, setting ID = 5 changes
        /// nothing, while setting ID = 6 stores 6 and marks the object dirty.
        /// </summary>
        public int ID
        {
            get { return id; }
            set
            {
                if (id != value)
                {
                    id = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// String setters compare with ==, which compares contents, so an equal string built
        /// elsewhere counts as no change. Null is accepted and counts as different from the empty
        /// string.
        /// </summary>
        public string LastName
        {
            get { return lastName; }
            set
            {
                if (lastName != value)
                {
                    lastName = value;
                    IsDirty = true;
                }
            }
        }

        public string FirstName
        {
            get { return firstName; }
            set
            {
                if (firstName != value)
                {
                    firstName = value;
                    IsDirty = true;
                }
            }
        }

        public string MiddleName
        {
            get { return middleName; }
            set
            {
                if (middleName != value)
                {
                    middleName = value;
                    IsDirty = true;
                }
            }
        }

        public string Salutation
        {
            get { return salutation; }
            set
            {
                if (salutation != value)
                {
                    salutation = value;
                    IsDirty = true;
                }
            }
        }

        public string NameSuffix
        {
            get { return nameSuffix; }
            set
            {
                if (nameSuffix != value)
                {
                    nameSuffix = value;
                    IsDirty = true;
                }
            }
        }

        public string BusinessName
        {
            get { return businessName; }
            set
            {
                if (businessName != value)
                {
                    businessName = value;
                    IsDirty = true;
                }
            }
        }

        public string Address
        {
            get { return address; }
            set
            {
                if (address != value)
                {
                    address = value;
                    IsDirty = true;
                }
            }
        }

        public string City
        {
            get { return city; }
            set
            {
                if (city != value)
                {
                    city = value;
                    IsDirty = true;
                }
            }
        }

        public string State
        {
            get { return state; }
            set
            {
                if (state != value)
                {
                    state = value;
                    IsDirty = true;
                }
            }
        }

        public string PostalCode
        {
            get { return postalCode; }
            set
            {
                if (postalCode != value)
                {
                    postalCode = value;
                    IsDirty = true;
                }
            }
        }

        public string CountryCode
        {
            get { return countryCode; }
            set
            {
                if (countryCode != value)
                {
                    countryCode = value;
                    IsDirty = true;
                }
            }
        }

        public string MailingAddress
        {
            get { return mailingAddress; }
            set
            {
                if (mailingAddress != value)
                {
                    mailingAddress = value;
                    IsDirty = true;
                }
            }
        }

        public string HomePhone
        {
            get { return homePhone; }
            set
            {
                if (homePhone != value)
                {
                    homePhone = value;
                    IsDirty = true;
                }
            }
        }

        public string WorkPhone
        {
            get { return workPhone; }
            set
            {
                if (workPhone != value)
                {
                    workPhone = value;
                    IsDirty = true;
                }
            }
        }

        public string MobilePhone
        {
            get { return mobilePhone; }
            set
            {
                if (mobilePhone != value)
                {
                    mobilePhone = value;
                    IsDirty = true;
                }
            }
        }

        public string OtherPhone
        {
            get { return otherPhone; }
            set
            {
                if (otherPhone != value)
                {
                    otherPhone = value;
                    IsDirty = true;
                }
            }
        }

        public string Fax
        {
            get { return fax; }
            set
            {
                if (fax != value)
                {
                    fax = value;
                    IsDirty = true;
                }
            }
        }

        public string EmailAddress
        {
            get { return emailAddress; }
            set
            {
                if (emailAddress != value)
                {
                    emailAddress = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The preference flags behave the same way: flipping a flag raises IsDirty, while setting
        /// it to its current value does not.
        /// </summary>
        public bool DoNotFax
        {
            get { return doNotFax; }
            set
            {
                if (doNotFax != value)
                {
                    doNotFax = value;
                    IsDirty = true;
                }
            }
        }

        public bool DoNotPhone
        {
            get { return doNotPhone; }
            set
            {
                if (doNotPhone != value)
                {
                    doNotPhone = value;
                    IsDirty = true;
                }
            }
        }

        public bool DoNotEmail
        {
            get { return doNotEmail; }
            set
            {
                if (doNotEmail != value)
                {
                    doNotEmail = value;
                    IsDirty = true;
                }
            }
        }

        public bool DoNotBulkEmail
        {
            get { return doNotBulkEmail; }
            set
            {
                if (doNotBulkEmail != value)
                {
                    doNotBulkEmail = value;
                    IsDirty = true;
                }
            }
        }

        public bool DoNotPostalMail
        {
            get { return doNotPostalMail; }
            set
            {
                if (doNotPostalMail != value)
                {
                    doNotPostalMail = value;
                    IsDirty = true;
                }
            }
        }

        public bool DoNotBulkPostalMail
        {
            get { return doNotBulkPostalMail; }
            set
            {
                if (doNotBulkPostalMail != value)
                {
                    doNotBulkPostalMail = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Compared by reference, not by contents. Assigning a different Definition instance marks
        /// the object dirty even if it holds equal data. Reassigning the same instance never does,
        /// even after that instance was edited; the IsDirty getter covers that case instead.
        /// </summary>
        public Definition CommunicationType
        {
            get { return communicationType; }
            set
            {
                if (!ReferenceEquals(communicationType, value))
                {
                    communicationType = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// DateTime equality compares ticks only, so two values at the same instant but with
        /// different Kind count as equal and do not mark the object dirty.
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
        /// Only the getter is overridden, so assignments such as IsDirty = false still go to the
        /// base flag. The result is true when the base flag is set or the nested Definition reports
        /// itself dirty. Clearing the base flag therefore cannot hide edits made inside the
        /// Definition.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                var flag = base.IsDirty;
                // The null check covers a Definition stored as null through the Definition
                // constructor, the full constructor or the CommunicationType setter; in that case
                // only the base flag counts.
                flag |= ((communicationType != null) && communicationType.IsDirty);
                return flag;
            }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Returns the empty string whatever the fields hold, so showing a contact through ToString
        /// displays nothing.
        /// </summary>
        public override string ToString()
        {
            var str = string.Empty;
            return str;
        }

        #endregion
    }
}
