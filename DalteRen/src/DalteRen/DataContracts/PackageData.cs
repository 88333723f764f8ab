/*
 * Carries one package node across the service boundary: caption and texts, bill types, dates, hour
 * and cost figures, lock flags, state and tree links. Validate reports problems with the caption,
 * description, memo, dates and amounts as a list, and it also repairs the object in place. A
 * failing negative amount is reset to zero, and under a fixed bill type an offered value is set to
 * prepared plus billed, so calling Validate changes the values the caller holds. The bill types
 * travel as short fields behind enum properties, and Clone copies everything into a new instance
 * through InterfaceTools.CloneForType.
 */
namespace DalteRen.DataContracts
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using CommonStrings;
    using DalteRen.Enums;
    using DataType = DalteRen.Enums.DataType;

    /// <summary>
    /// Provides package data in transfer-capable format
    /// </summary>
    [DataContract]
    [Serializable]
    public class PackageData : IValidatableObject
    {
        /// <summary>
        /// Gets or sets all IDs of this Node
        /// </summary>
        [DataMember]
        public ICollection<int> PathIDs { get; set; }
        #region IValidatableObject Member
        /// <summary>
        /// Validation of caption, description, memo
        /// </summary>
        /// <param name="validationContext">ValidationContext</param>
        /// <returns>Array of errors or null</returns>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // This is the limit for the checks on the nullable calculated and offered values
            // below. The non-nullable debit values are compared with decimal.Zero instead.
            int zero = -1;
            List<ValidationResult> results = new List<ValidationResult>();

            // An invalid caption gets one of two messages. A null or empty caption is reported as
            // a required field, and any other invalid caption has its offending characters, from
            // GetInvalidCaptionChars, appended to the message.
            if (!InterfaceTools.IsCaptionValid(this.Caption))
            {
                if (!string.IsNullOrEmpty(this.Caption))
                {
                    results.Add(new ValidationResult(Strings.Error_InvalidNodeName + ": " + InterfaceTools.GetInvalidCaptionChars(this.Caption)));
                }
                else
                {
                    results.Add(new ValidationResult(string.Format(Strings.Error_FieldRequired, Strings.Caption_Name)));
                }
            }

            if (!InterfaceTools.IsDescriptionValid(this.Description))
            {
                results.Add(new ValidationResult(string.Format(Strings.Error_InvalidField, Strings.Caption_Description) + ": " + InterfaceTools.GetInvalidDescriptionChars(this.Description)));
            }

            if (!InterfaceTools.IsMemoValid(this.Memo))
            {
                results.Add(new ValidationResult(Strings.Error_InvalidMemo + ": " + InterfaceTools.GetInvalidMemoChars(this.Memo)));
            }

            // newB and newC hold the hours and the cost already prepared plus billed. They are
            // filled only after the amount checks, which never change the four values they are
            // built from.
            decimal newB, newC;

            // This is checked only when both dates are set. A start one day after the target
            // fails, and equal dates pass.
            if (this.StartDate != null && this.TargetDate != null &&
                this.StartDate.Value > this.TargetDate.Value)
            {
                results.Add(new ValidationResult(Strings.Error_StartdateAfterTargetdate));
            }

            // From here on each failing amount is first reported and then reset to zero, so after
            // the call the caller holds corrected values as well as the error list.
            if (this.DebitHours < decimal.Zero)
            {
                results.Add(new ValidationResult(InterfaceTools.GetColName(DataType.Package, (int)ColumnsPackage.DEBITHOURS) + ": " + Strings.Error_ValueIsNegative));
                this.DebitHours = decimal.Zero;
            }

            if (this.DebitCost < decimal.Zero)
            {
                results.Add(new ValidationResult(InterfaceTools.GetColName(DataType.Package, (int)ColumnsPackage.DEBITCOST) + ": " + Strings.Error_ValueIsNegative));
                this.DebitCost = decimal.Zero;
            }

            // The nullable values use lifted comparison, so a null value compares false and is
            // neither reported nor changed.
            if (this.CalculatedHours < zero)
            {
                results.Add(new ValidationResult(InterfaceTools.GetColName(DataType.Package, (int)ColumnsPackage.CALCHOURS) + ": " + Strings.Error_ValueIsNegative));
                this.CalculatedHours = decimal.Zero;
            }

            if (this.CalculatedCost < zero)
            {
                results.Add(new ValidationResult(InterfaceTools.GetColName(DataType.Package, (int)ColumnsPackage.CALCULATEDCOST) + ": " + Strings.Error_ValueIsNegative));
                this.CalculatedCost = decimal.Zero;
            }

            if (this.OfferedHours < zero)
            {
                results.Add(new ValidationResult(InterfaceTools.GetColName(DataType.Package, (int)ColumnsPackage.OFFEREDHOURS) + ": " + Strings.Error_ValueIsNegative));
                this.OfferedHours = decimal.Zero;
            }

            if (this.OfferedCost < zero)
            {
                results.Add(new ValidationResult(InterfaceTools.GetColName(DataType.Package, (int)ColumnsPackage.OFFEREDCOST) + ": " + Strings.Error_ValueIsNegative));
                this.OfferedCost = decimal.Zero;
            }

            // Example: 3 prepared and 2 billed hours give newB 5, and a prepared cost of 300 with
            // a billed cost of 200 gives newC 500.
            newB = this.PreparedHours + this.BilledHours;
            newC = this.PreparedCost + this.BilledCost;

            // This applies only when the hours bill type is Fixed. If CompareFloat with tolerance
            // 0.001 returns 1 for the offered hours against newB, the offer is reported as too low
            // and set to newB, so in the example it becomes 5. A null offer is compared as 0.
            if (this.billType == (int)BillType.Fixed)
            {
                if (InterfaceTools.CompareFloat(this.OfferedHours.GetValueOrDefault(), newB, 0.001m) == 1)
                {
                    results.Add(new ValidationResult(InterfaceTools.GetColName(DataType.Package, (int)ColumnsPackage.OFFEREDHOURS) + ": " + Strings.Error_ValueTooLow));
                    this.OfferedHours = newB;
                }
            }

            // The same rule applies to cost, using costBillType and newC. In the example the
            // offered cost would become 500.
            if (this.costBillType == (int)BillType.Fixed)
            {
                if (InterfaceTools.CompareFloat(this.OfferedCost.GetValueOrDefault(), newC, 0.001m) == 1)
                {
                    results.Add(new ValidationResult(InterfaceTools.GetColName(DataType.Package, (int)ColumnsPackage.OFFEREDCOST) + ": " + Strings.Error_ValueTooLow));
                    this.OfferedCost = newC;
                }
            }

            // The result is never null; an empty list means no check failed.
            return results;
        }
        #endregion

        /// <summary>
        /// Besides the length and required limits set by these attributes, Validate checks the
        /// caption's characters through InterfaceTools.
        /// </summary>
        [DataMember]
        [MaxLength(80)]
        [Display(ResourceType = typeof(Strings), Name = "Caption_Name")]
        [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "Error_FieldRequired", AllowEmptyStrings = false)]
        public string Caption { get; set; } = string.Empty;

        [DataMember(EmitDefaultValue = true)]
        [Display(ResourceType = typeof(Strings), Name = "Caption_Description")]
        [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "Error_FieldRequired", AllowEmptyStrings = true)]
        public string Description { get; set; } = string.Empty;

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "Caption_Memo")]
        [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "Error_InvalidMemo", AllowEmptyStrings = true)]
        public string Memo { get; set; } = string.Empty;

        /// <summary>
        /// The bill types are serialized as these short fields. Billtype and CostBilltype carry no
        /// DataMember and only cast to and from the enum.
        /// </summary>
        [DataMember]
        protected short billType;
        [DataMember]
        protected short costBillType;

        [DataMember]
        public int AutoID { get; set; }
        /// <summary>
        /// Gets or sets Method how HoursDebit is calculated
        /// </summary>
        public virtual BillType Billtype
        {
            get => (BillType)this.billType;
            set => this.billType = (short)value;
        }

        /// <summary>
        /// Gets or sets Method how CostDebit is calculated
        /// </summary>
        public virtual BillType CostBilltype
        {
            get => (BillType)this.costBillType;
            set => this.costBillType = (short)value;
        }

        [DataMember]
        public bool Actual { get; set; }

        [DataMember]
        public DateTime? StartDate { get; set; }

        [DataMember]
        public DateTime? TargetDate { get; set; }

        [DataMember]
        public decimal DebitHours { get; set; }

        [DataMember]
        public decimal CreditHours { get; set; }

        [DataMember]
        public int? ResponsibleID { get; set; }

        [DataMember]
        public int? ParentID { get; set; }

        [DataMember]
        public int Priority { get; set; }

        [DataMember]
        public bool DebitLock { get; set; }

        [DataMember]
        public bool CreditLock { get; set; }

        /// <summary>
        /// Offered and calculated values are nullable, unlike the debit, prepared and billed ones.
        /// Validate treats a null offer as zero in the fixed bill type checks.
        /// </summary>
        [DataMember]
        public decimal? OfferedHours { get; set; }

        [DataMember]
        public decimal? CalculatedHours { get; set; }

        [DataMember]
        public string ProjectNo { get; set; }

        [DataMember]
        public decimal PreparedHours { get; set; }

        [DataMember]
        public decimal BilledHours { get; set; }

        [DataMember]
        public bool IsBilled { get; set; }

        [DataMember]
        public NodeState NodeState { get; set; }

        [DataMember]
        public short Visibility { get; set; }

        [DataMember]
        public decimal NetCost { get; set; }

        [DataMember]
        public decimal GrossCost { get; set; }

        [DataMember]
        public decimal DebitCost { get; set; }

        [DataMember]
        public decimal? CalculatedCost { get; set; }

        [DataMember]
        public decimal? OfferedCost { get; set; }

        [DataMember]
        public decimal PreparedCost { get; set; }

        [DataMember]
        public decimal BilledCost { get; set; }

        [DataMember]
        public bool CostDebitLock { get; set; }

        [DataMember]
        public bool CostCreditLock { get; set; }

        [DataMember]
        public virtual bool HasChilds { get; set; }

        /// <summary>
        /// This is the backing field for Progress; here the property is the data member, not the
        /// field.
        /// </summary>
        protected short progress;

        [DataMember]
        public short Progress
        {
            get
            {
                return this.progress;
            }

            set
            {
                this.progress = value;
            }
        }

        /// <summary>
        /// Creates a complete copy of this package.
        /// </summary>
        public PackageData Clone()
        {
            // The copy is made by InterfaceTools.CloneForType into a fresh instance, not by
            // MemberwiseClone as in PackageLists.FlatClone.
            PackageData ret = new PackageData();
            InterfaceTools.CloneForType(this, ret);

            return ret;
        }
    }
}
