using System;
using System.Globalization;
using System.Linq;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace Pelberia.HeatMap.PivotEx
{
    /// <summary>
    /// Represents an individual predicate clause in a granite filter.  For special heat map zone filter based on FG% and FGA in the zone
    /// Implements <see cref="ISeahorseItemPredicateChildrenFilter"/> in order to signal to the seahorse generation system that
    /// the predicate can be executed per shooter, and should be pushed down if possible -- seahorse will call SeahorseItemSatisfiesCondition per
    /// shooter.
    /// 
    /// Supported operators: EQ, LE, GE, LT
    /// </summary>
    public class HeatMapZonePredicate : ISeahorseItemPredicateChildrenFilter, ISeaHorseItemValuePredicate
    {
        public const string FilterTypeZoneSize = "ZoneSize";
        public const string FilterTypeZoneFGP = "ZoneFGP";

        /// <summary>
        /// List of the operator names in index order.
        /// </summary>
        private static readonly string[] s_operatorNames = new[]
        {
            PredicateOperator.LessThan.ToString(), PredicateOperator.GreaterThan.ToString(),
            PredicateOperator.LessThanOrEqual.ToString(), PredicateOperator.GreaterThanOrEqual.ToString(),
            PredicateOperator.Equals.ToString(), PredicateOperator.NotEquals.ToString(), PredicateOperator.StartsWith.ToString(),
            PredicateOperator.NotStartsWith.ToString(), PredicateOperator.EndsWith.ToString(),
            PredicateOperator.Contains.ToString()
        };

        ///<summary>
        ///Initializes <see cref="HeatMapZonePredicate"/> object.
        ///</summary>
        ///<param name="field">Variant field used in clause.</param>
        ///<param name="predicateOperator">LINQ compare operator.</param>
        ///<param name="literalVal">Literal used to copare to variant filed as first argument.</param>
        public HeatMapZonePredicate(VariantField field, PredicateOperator predicateOperator, IComparable literalVal)
        {
            // Equals and CompareValues call methods on Value, so it can never be null.
            if (literalVal == null)
            {
                throw new ArgumentNullException("literalVal");
            }

            this.Field = field;
            this.Operator = predicateOperator;
            this.Value = literalVal;
        }

        /// <summary>
        /// Gets a variant field for the expression.
        /// </summary>
        public VariantField Field { get; private set; }

        /// <summary>
        /// Gets or sets operator for the expression.
        /// </summary>
        public PredicateOperator Operator { get; set; }

        /// <summary>
        /// Gets an literal value for the expression.
        /// </summary>
        public IComparable Value { get; set; }

        /// <summary>
        /// Checks if the given <see cref="SeahorseItem"/> satisfies the predicate.
        /// Primarily used for clause optimizations in <see cref="Filters.GraniteFiltersBinaryOperator"/> and individula
        /// clauses where the given item is always known to have been created from a single unit of data.
        /// <seealso cref="GranitesClauseReduceContext"/>
        /// </summary>
        /// <param name="shItem">Seahorse item.</param>
        /// <returns>If the given item satisfies the predicate</returns>
        public bool SeahorseItemSatisfiesCondition(SeahorseItem shItem)
        {
            //This predicate works at a lower level than shot, calcualted values
            return true;
        }

        /// <summary>
        /// Allows the setting of filter spec operations per shot.
        /// </summary>
        /// <param name="shItem">The shot count aggregator.</param>
        public void SeahorseItemChildrenAddFilter(SeahorseItem shItem)
        {
            Func<HeatMapZone, bool> filterZosAction = null;
            switch (Field.FieldName)
            {
                case FilterTypeZoneSize:
                    // Value must be a ComparableObjectWrapper holding a
                    // HeatMapRangeFilterNullIntValue. Anything else ends in a null dereference or
                    // an invalid cast.
                    HeatMapRangeFilterNullIntValue rangefilterValue = (HeatMapRangeFilterNullIntValue)(Value as ComparableObjectWrapper).OriginalObject;
                    filterZosAction = z =>
                    {
                        int iShotSize = z.GetCustomFieldValue<int>("FGAnzf");
                        // A null MinValue or MaxValue means that side is unbounded. Both bounds
                        // are inclusive, so min 5 and max 10 keeps zones with 5 through 10
                        // attempts.
                        if (rangefilterValue.MinValue != null && iShotSize < rangefilterValue.MinValue)
                            return false;

                        if (rangefilterValue.MaxValue.HasValue)
                            return iShotSize <= rangefilterValue.MaxValue.Value;

                        return true;
                    };
                    foreach (HeatMapZone hmZone in (shItem.GetDataItem().AllHeatMapZones))
                    {
                        // A zone that already defines the field only has its value cleared. The
                        // counting function is attached only the first time a zone is seen.
                        if (hmZone.HasCustomFieldDefinition("FGAnzf"))
                        {
                            hmZone.ClearCustomFieldValue("FGAnzf");
                        }
                        else
                        {
                            // The count uses the captured hmZone rather than zz. Each foreach
                            // iteration captures its own variable, so every zone's function refers
                            // to its own zone.
                            hmZone.SetCustomFieldValue("FGAnzf",
                   new Func<HeatMapZone, object>(zz => zz.AllShots.Where(s => s.iFGAttempt > 0 && hmZone.IsShotNotFilteredExcludeFilters(s, new[] { "__ShotFilteredFromZone__" })).Count())); // FGA
                        }
                    }
                    break;

                case FilterTypeZoneFGP:
                    HeatMapRangeFilterNullIntValue rangefilterValuezp = (HeatMapRangeFilterNullIntValue)(Value as ComparableObjectWrapper).OriginalObject;
                    filterZosAction = z =>
                    {
                        int fgp = z.GetCustomFieldValue<int>("FGPnzf");

                        bool isInValueRange;
                        // Both bounds are inclusive here as well, and a null bound is skipped.
                        if (rangefilterValuezp.MinValue != null && fgp < rangefilterValuezp.MinValue)
                            isInValueRange = false;
                        else if(rangefilterValuezp.MaxValue.HasValue && fgp > rangefilterValuezp.MaxValue.Value)
                            isInValueRange = false;
                        else
                            isInValueRange = true;

                        // Exclude inverts the test. When it is true, a zone is kept only when its
                        // percentage lies outside the range.
                        return rangefilterValuezp.Exclude != isInValueRange;
                    };

                    foreach (HeatMapZone hmZone in (shItem.GetDataItem().AllHeatMapZones))
                    {
                        if (hmZone.HasCustomFieldDefinition("FGPnzf"))
                        {
                            hmZone.ClearCustomFieldValue("FGPnzf");
                        }
                        else
                        {
                            hmZone.SetCustomFieldValue("FGPnzf",
                       new Func<HeatMapZone, object>(zz =>
                       {
                           int totalNumShots = zz.AllShots.Where(s => s.iFGAttempt > 0 && hmZone.IsShotNotFilteredExcludeFilters(s, new[] { "__ShotFilteredFromZone__" })).Count();
                           int totalNumMadeShots = zz.AllShots.Where(s => s.iFGMade > 0 &&s.iFGAttempt>0 && hmZone.IsShotNotFilteredExcludeFilters(s, new[] { "__ShotFilteredFromZone__" })).Count();
                           // This is an integer percentage, truncated, with the multiply done
                           // before the divide. For example, 2 made of 3 attempts gives 200/3 =
                           // 66, where 100*(2/3) would give 0. A zone with no attempts reports 0
                           // instead of dividing by zero.
                           return (totalNumShots > 0) ? (100*totalNumMadeShots/totalNumShots) : 0;
                       }
                       ));
                        }
                    }
                    break;
            }
            // Field names other than the two zone filter types add no filter.
            if (filterZosAction != null)
                shItem.GetDataItem().AddZoneFilter(filterZosAction, Field.FieldName);
        }

        private string[] _zoneSizeExcludeFilters = new[] { "__ShotFilteredFromZone__" };
        /// <summary>
        /// Resets any filter spec operations per shot. Assumes that you have called;
        /// shooter.HeatMapData.Computed.HeatMapZoneData.ResetGraniteFilters
        /// previously.
        /// </summary>
        /// <param name="shItem">The shot count aggregator.</param>
        public void SeahorseItemChildrenRemoveFilter(SeahorseItem shItem)
        {
            // Filters are added and removed by field name, so removal takes off whatever filter
            // was registered under that name.
            shItem.GetDataItem().RemoveZoneFilter(Field.FieldName);
        }

        /// <summary>
        /// Test whether the two separate filter objects overlap from a data perspective
        /// Ie, if I have x>1 and x==2, those overlap.If I have x>1, and x==0, those don't
        /// </summary>
        public bool? IsOverlapOf(ISeahorseItemPredicate obj)
        {

            if (obj == null)
                return false;

            HeatMapZoneShotsPredicate type = obj as HeatMapZoneShotsPredicate;
            // Equality is checked before the type test, so an identical predicate overlaps even
            // when it is not a HeatMapZoneShotsPredicate. A null result means overlap could not be
            // determined.
            if (this.Equals(obj))
                return true;
            else if (obj.Field == null)
                return null;
            // If they are of different types, then we can't really do much here
            else if (this.Field.PropertyType != obj.Field.PropertyType)
                return false;

            // Only a HeatMapZoneShotsPredicate gets the operator comparison. Any other type with a
            // matching property type is reported as undetermined.
            if (type == null)
                return null;

            PredicateOperator thisOp = this.Operator;
            PredicateOperator compOp = type.Operator;
            // In these four operator pairs, one inclusive operator is made strict before both
            // directions are tested. All other pairs are compared exactly as given.
            if (thisOp == PredicateOperator.GreaterThanOrEqual && compOp == PredicateOperator.Equals)
                thisOp = PredicateOperator.GreaterThan;
            else
            if (thisOp == PredicateOperator.GreaterThan && compOp == PredicateOperator.LessThanOrEqual)
                compOp = PredicateOperator.LessThan;
            else
            if (thisOp == PredicateOperator.LessThanOrEqual && compOp == PredicateOperator.GreaterThan)
                thisOp = PredicateOperator.LessThan;
            else
            if (thisOp == PredicateOperator.Equals && compOp == PredicateOperator.GreaterThanOrEqual)
                compOp = PredicateOperator.GreaterThan;
            // The predicates overlap when either direction holds. For plain values 5 and 5 with GE
            // against EQ, 5 > 5 is false but 5 == 5 is true, so they overlap.
            return CompareValues(type.Value, thisOp, this.Value) ||
                CompareValues(this.Value, compOp, type.Value);
        }
        

        /// <summary>
        /// Compares the values
        /// </summary>
        /// <param name="value1">First operand</param>
        /// <param name="op">LINQ operator</param>
        /// <param name="value2">Second operand</param>
        /// <returns>Results of the comparison</returns>
        protected static bool CompareValues(IComparable value1, PredicateOperator op, IComparable value2)
        {
            IComparable variantValue = value2, literalValue = value1;
            // When only the first operand is a ComparableObjectWrapper, the operands are swapped
            // so the wrapper's CompareTo is the one called.
            if (!(value2 is ComparableObjectWrapper) && value1 is ComparableObjectWrapper)
            {
                variantValue = value1;
                literalValue = value2;
            }
            switch (op)
            {
                case PredicateOperator.LessThan:
                    return (variantValue.CompareTo(literalValue) < 0);

                case PredicateOperator.GreaterThan:
                    return (variantValue.CompareTo(literalValue) > 0);

                case PredicateOperator.LessThanOrEqual:
                    return (variantValue.CompareTo(literalValue) <= 0);

                case PredicateOperator.GreaterThanOrEqual:
                    return (variantValue.CompareTo(literalValue) >= 0);

                case PredicateOperator.Equals:
                    return (0 == variantValue.CompareTo(literalValue));

                // This matches when either string is a prefix of the other, ignoring case. It is
                // false if either value is not a string.
                case PredicateOperator.StartsWith:
                    string literalAsString = literalValue as string;
                    string variantAsString = variantValue as string;
                    return literalAsString != null && variantAsString != null &&
                        (literalAsString.StartsWith(variantAsString, StringComparison.OrdinalIgnoreCase) ||
                         variantAsString.StartsWith(literalAsString, StringComparison.OrdinalIgnoreCase));

                // NotEquals, NotStartsWith, EndsWith and Contains always compare as false.
                default:
                    return false;
            }
        }


        /// <summary>
        /// Serializes the predicate.
        /// </summary>
        /// <param name="cfb">Collection fragment builder.</param>
        public virtual void SerializePredicate(CollectionFragmentBuilder cfb)
        {
            if (cfb == null)
            {
                throw new ArgumentNullException("cfb");
            }

            // The fragment is keyed by field name and carries the operator-dot-value text.
            cfb.AddFragmentExpression(Field.FieldName, this.ToString());
        }

        /// <summary>
        /// Builds a string equivalent of the clause.
        /// </summary>
        /// <returns>String equivalent of the clause.</returns>
        public override string ToString()
        {
            return BuildExpressionValueString(Operator, Field, Value);
        }

        /// <summary>
        /// Tests filter clauses for required equality beyond a ReferenceEquals comparison
        /// </summary>
        /// <param name="obj">Other instance.</param>
        /// <returns>true/false as result of test</returns>
        /// <remarks>
        /// PredicateOperator and field and value must be equal.
        /// </remarks>
        public override bool Equals(object obj)
        {
            HeatMapZonePredicate that = obj as HeatMapZonePredicate;
            if (that == null)
            {
                return false;
            }

            // When the other value is a wrapper, its Equals decides, so a wrapper is always the
            // receiver when one is on that side.
            return Field.Equals(that.Field) && (that.Value is ComparableObjectWrapper ? that.Value.Equals(this.Value) : this.Value.Equals(that.Value)) &&
                Operator == that.Operator;
        }

        /// <summary>
        /// Gets a hash code for the clause.
        /// </summary>
        /// <returns>Hash code value</returns>
        public override int GetHashCode()
        {
            // Built from the current field, value and operator. The operator name is looked up by
            // the enum's numeric value, so s_operatorNames must stay in the same order as
            // PredicateOperator.
            return (Field.ToString() + Value + s_operatorNames[(int)Operator]).GetHashCode();
        }


        /// <summary>
        /// Builds an expression string for the given clause
        /// </summary>
        /// <param name="op">The operator</param>
        /// <param name="field">The property</param>
        /// <param name="literal">The literal</param>
        /// <returns>An expression string for the given clause. Passing in an unsupported LINQ operator will produce an exception</returns>
        internal static string BuildExpressionValueString(PredicateOperator op, VariantField field, IComparable literal)
        {
            string fieldValueString = field.FieldSchema.Serialize(literal);
            // The form is the operator code, a dot, then the schema's serialized literal. For
            // example, LE with a literal serialized as 10 gives "LE.10".
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", StringForOperator(op), '.', fieldValueString);
        }

        /// <summary>
        /// Returns the expected string for the given operator (should be the inverse of OperatorForString)
        /// </summary>
        /// <param name="op">The operator to get the serialization string for</param>
        /// <returns>The expected string</returns>
        public static string StringForOperator(PredicateOperator op)
        {
            string opStr = string.Empty;
            switch (op)
            {
                case PredicateOperator.LessThan:
                    opStr = "LT";
                    break;
                case PredicateOperator.LessThanOrEqual:
                    opStr = "LE";
                    break;
                case PredicateOperator.GreaterThanOrEqual:
                    opStr = "GE";
                    break;
                case PredicateOperator.Equals:
                    opStr = "EQ";
                    break;
                // GreaterThan, NotEquals and the string operators throw here, so ToString and
                // SerializePredicate throw for predicates using them.
                default:
                    throw new NotSupportedException("ExceptionUnsupportedOperatorsInSerializedForm");
            }

            return opStr;
        }

        /// <summary>
        /// Given a string (LE, GE, EQ) returns the correct operator (should be inverse of StringForOperator)
        /// </summary>
        /// <param name="opStr">A string possibly representing an operator.</param>
        /// <returns>The associated PredicateOperator</returns>
        public static PredicateOperator OperatorForString(string opStr)
        {
            // An empty string is rejected with the same exception as null.
            if (string.IsNullOrEmpty(opStr))
            {
                throw new ArgumentNullException("opStr");
            }
            // This reverses StringForOperator for LT, LE, GE and EQ. Matching is case-sensitive,
            // so "le" throws a FormatException.
            switch (opStr)
            {
                case "LE":
                    return PredicateOperator.LessThanOrEqual;

                case "GE":
                    return PredicateOperator.GreaterThanOrEqual;

                case "EQ":
                    return PredicateOperator.Equals;

                case "LT":
                    return PredicateOperator.LessThan;

                default:
                    throw new FormatException(string.Format(CultureInfo.CurrentCulture, "ExceptionUnsupportedOperator", opStr));
            }
        }

        public int Count(SeahorseItem shItem)
        {
            return shItem.GetDataItem().Shots.Count();
        }
    }
}
