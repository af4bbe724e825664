/*
 * Builds and applies a per-shot test for heat-map filtering. The field name picks the test: either
 * compare the literal with a shot property, read a range object wrapped in the literal, or look
 * the literal's text up in one of the static label-to-test tables. The resulting delegate is built
 * on first use and cached. It is then shared by shot filtering, attempt counting, and registering
 * or removing a named filter on an item's filter zone. The same Field, Operator and Value also
 * drive the "OP.value" text form, equality, hashing and the overlap check between two predicates.
 */
using Pelberia.Controls.HeatMap.Specialized.MultiGame;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Pelberia.HeatMap.PivotEx
{
    /// <summary>
    /// Only Field.FieldName and Value shape the shot test; Operator is never read by
    /// GetShotFilterFunc and matters only for overlap checks, equality, hashing and the text form.
    /// </summary>
    public class HeatMapZoneShotsPredicate : ISeahorseItemPredicateChildrenFilter, IHeatMapShotPredicate, ISeaHorseItemValuePredicate
    {
        #region Constants

        /// <summary>
        /// These names are the cases GetShotFilterFunc switches on, and string switch matching is
        /// exact and case-sensitive, so a Field whose name differs in case reaches the default
        /// branch and throws.
        /// </summary>
        public const string FilterTypePlayers = "Players";
        public const string FilterTypeAssistPlayers = "AssistPlayers";
        public const string FilterTypeCorrespondingPlayers = "CorrespondingPlayers";
        public const string FilterTypePlayType = "PlayType";
        public const string FilterTypeShotResult = "ShotResult";
        public const string FilterTypeShotDistance = "ShotDistance";
        public const string FilterTypeShotResultAndDistance = "ShotResultAndDistance";
        public const string FilterTypeShotType = "ShotType";
        public const string FilterTypePeriodTime = "PeriodTime";
        public const string FilterTypeShotTime = "ShotTime";
        public const string FilterTypeShotGame = "Game";
        public const string FilterTypeShotDriveDirection = "DriveDirection";
        public const string FilterTypeShotPostUpDrive = "PostUpDrive";
        public const string FilterTypePlayTypeAndDriveDirectionAndPostUpDrive = "PlayTypeAndDriveDirectionAndPostUpDrive";
        public const string FilterTypeShotDerivedFrom = "DerivedFrom";
        public const string FilterTypeShotAfterPassPlayType = "AfterPassPlayType";
        public const string FilterTypeShotDerivedFromAndAfterPassPlayType = "DerivedFromAndAfterPassPlayType";
        public const string FilterTypeOpponentTeamName = "OpponentTeamName";
        public const string FilterTypeGameSituations = "GameSituations";
        public const string FilterTypeShotsFromAndPushBall = "ShotsFromAndPushBall";
        public const string FilterTypeShotSpread = "ShotSpread";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Stays null until the first GetShotFilterFunc call and is then reused by every later call
        /// on this instance.
        /// </summary>
        private Func<HeatMapShot, IComparable, bool> _filterFunc;

        #endregion Fields

        #region Constructors, Initializers

        public HeatMapZoneShotsPredicate(VariantField field, PredicateOperator predicateOperator, IComparable literalVal)
        {
            // Only the literal is checked here; a null field is accepted, but any later use of
            // Field.FieldName, Field.ToString or Field.FieldSchema on it throws.
            if (literalVal == null) { throw new ArgumentNullException(nameof(literalVal)); }

            Field = field;
            Operator = predicateOperator;
            Value = literalVal;
        }

        #endregion Constructors, Initializers

        #region Properties

        /// <summary>
        /// Gets a Field object for the current predicate.
        /// </summary>
        public VariantField Field { get; private set; }

        /// <summary>
        /// Gets or sets the <see cref="PredicateOperator"/> for current predicate.
        /// </summary>
        public PredicateOperator Operator { get; set; }

        /// <summary>
        /// Gets or sets the value used by the predicate.
        /// </summary>
        public IComparable Value { get; set; }

        #endregion Properties

        //===============================================================================================

        #region Static Methods

        internal static string BuildExpressionValueString(PredicateOperator op, VariantField field, IComparable literal)
        {
            // The operator code, a dot and the schema's text for the literal are joined, so Equals
            // with a literal serialized as Cut gives "EQ.Cut". Operators without a code make
            // StringForOperator throw here.
            string str = field.FieldSchema.Serialize(literal);
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", StringForOperator(op), '.', str);
        }

        #endregion Static Methods

        #region Methods

        public bool SeahorseItemSatisfiesCondition(SeahorseItem shItem)
        {
            // Every item passes this item-level check; shot selection is applied instead through
            // the children filter, FilterHeatMapShots and Count.
            return true;
        }

        /// <summary>
        /// True as soon as one shot in the zone passes, so a zone with no shots gives false.
        /// </summary>
        private bool HeatMapZoneSatisfiesCondition(SeahorseItem shItem, HeatMapZone zone)
        {
            Func<HeatMapShot, IComparable, bool> filterFunc = GetShotFilterFunc();
            return zone.AllShots.Any(s => filterFunc(s, this.Value));
        }

        internal Func<HeatMapShot, IComparable, bool> GetShotFilterFunc()
        {
            // Because the delegate is cached, changing Field later has no effect. For the
            // table-lookup cases, Value's text is also read only now, so a later Value change does
            // not change which table test runs.
            if (_filterFunc == null)
            {
                switch (Field.FieldName)
                {
                    case FilterTypePlayers:
                        {
                            // The literal is the receiver of Equals, so a wrapped literal decides
                            // the comparison with its own Equals; a shot with a null name simply
                            // fails the match.
                            _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (v.Equals(s.strPlayerName)));
                        }
                        break;
                    case FilterTypeAssistPlayers:
                        {
                            _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (v.Equals(s.strAssistPlayerName)));
                        }
                        break;
                    case FilterTypeCorrespondingPlayers:
                        {
                            // True when any defender's Name equals the literal; a shot with an
                            // empty DefensePlayers list never matches.
                            _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (s.DefensePlayers.Any(p => v.Equals(p.Name))));
                        }
                        break;
                    case FilterTypeOpponentTeamName:
                        {
                            _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (v.Equals(s.strOpponentTeamName)));
                        }
                        break;
                    case FilterTypePlayType:
                        {
                            // The indexer throws KeyNotFoundException when Value's text is not one
                            // of the table's labels, and the returned delegate ignores v because
                            // the label was resolved here.
                            var func = FilterTypePlayTypeInfo[Value.ToString()];
                            _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (func(s)));
                        }
                        break;
                    case FilterTypeShotResult:
                        {
                            var func = FilterTypeShotResultInfo[Value.ToString()];
                            _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (func(s)));
                        }
                        break;
                    case FilterTypeShotDistance:
                        _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) =>
                        {
                            // The literal must be a ComparableObjectWrapper around a
                            // HeatMapRangeFilterShotDistanceValue, otherwise the cast throws
                            // InvalidCastException on the first shot tested.
                            HeatMapRangeFilterShotDistanceValue value = (HeatMapRangeFilterShotDistanceValue)((ComparableObjectWrapper)v).OriginalObject;
                            bool result = true;
                            bool returnValue;
                            if (!value.IsDistanceChecked)
                            {
                                // With no distance range and CheckBoxIndex of zero or less, result
                                // stays true, so every attempted shot passes the distance part.
                                if (value.CheckBoxIndex > 0)
                                {
                                    result = false;
                                    // Each later bucket is tried only while result is still false,
                                    // so the shot passes if it falls into any checked bucket; for
                                    // example, IsShort and IsLong checked and a long shot gives
                                    // true from the third test.
                                    if (value.IsShort && !result)
                                    {
                                        result = s.IsShotDistanceShort17;
                                    }
                                    if (value.IsMedium && !result)
                                    {
                                        result = s.IsShotDistanceMedium17;
                                    }
                                    if (value.IsLong && !result)
                                    {
                                        result = s.IsShotDistanceLong3pt;
                                    }
                                }
                            }
                            else
                            {
                                // Two ranges are accepted: the first has open ends where a bound
                                // is null, the second counts only when both of its bounds are set.
                                // For example, MinValue 10, MaxValue null and no second range pass
                                // a 12 distance and reject an 8.
                                result = (
                                            ((value.MinValue == null || s.Distance >= value.MinValue)
                                              && (value.MaxValue == null || s.Distance <= value.MaxValue))
                                            ||
                                            ((value.LMinValue != null && s.Distance >= value.LMinValue)
                                              && (value.LMaxValue != null && s.Distance <= value.LMaxValue)));
                            }
                            // Shots with iFGAttempt equal to zero fail the distance test whatever
                            // their distance.
                            returnValue = s.iFGAttempt != 0 && result;
                            // Exclude inverts the whole outcome, so with Exclude set the
                            // non-attempts rejected just above pass.
                            return (value.Exclude) ? !returnValue : returnValue;
                        });
                        break;
                    case FilterTypeShotType:
                        {
                            var func = FilterTypeShotTypeInfo[Value.ToString()];
                            _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (func(s)));
                        }
                        break;
                    case FilterTypePeriodTime:
                        // The literal is compared with the shot's quarter text through the
                        // literal's own Equals.
                        _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (v.Equals(s.QuarterString)));
                        break;
                    case FilterTypeShotGame:
                        // The literal is compared with the key of the shot's game, not with the
                        // game object itself.
                        _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (v.Equals(s.Game.Key)));
                        break;
                    case FilterTypeShotDriveDirection:
                        {
                            var func = FilterTypeShotDriveDirectionInfo[Value.ToString()];
                            _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (func(s)));
                        }
                        break;
                    case FilterTypePlayTypeAndDriveDirectionAndPostUpDrive:
                        {
                            Func<HeatMapShot, bool> func;
                            string value = Value.ToString();
                            // Tables are tried in order (play type, drive direction, post-up
                            // drive), so a label found in an earlier table wins. A failed
                            // TryGetValue leaves func null, which makes the check below throw when
                            // no table knows the label.
                            if (!FilterTypePlayTypeInfo.TryGetValue(value, out func))
                            {
                                if (!FilterTypeShotDriveDirectionInfo.TryGetValue(value, out func))
                                {
                                    FilterTypeShotPostUpDriveInfo.TryGetValue(value, out func);
                                }
                            }
                            if (func == null) throw new NotImplementedException();
                            _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (func(s)));
                        }
                        break;
                    case FilterTypeShotDerivedFrom:
                        {
                            var func = FilterTypeShotDerivedFromInfo[Value.ToString()];
                            _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (func(s)));
                        }
                        break;
                    case FilterTypeShotAfterPassPlayType:
                        {
                            var func = FilterTypeShotAfterPassPlayTypeInfo[Value.ToString()];
                            _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (func(s)));
                        }
                        break;
                    case FilterTypeShotDerivedFromAndAfterPassPlayType:
                        {
                            Func<HeatMapShot, bool> func;

                            // Derived-from labels take precedence over after-pass labels; a label
                            // found in neither leaves func null and throws below.
                            if (!FilterTypeShotDerivedFromInfo.TryGetValue(Value.ToString(), out func))
                            {
                                FilterTypeShotAfterPassPlayTypeInfo.TryGetValue(Value.ToString(), out func);
                            }
                            if (func == null) throw new NotImplementedException();
                            _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (func(s)));
                        }
                        break;
                    case FilterTypeGameSituations:
                        {
                            Func<HeatMapShot, bool> func;
                            // The second lookup runs only when the first misses, and the third
                            // only when both miss; a hit in either of the first two skips the
                            // block.
                            if (!FilterTypeGameSituationType1Info.TryGetValue(Value.ToString(), out func)
                                && !FilterTypeGameSituationType2Info.TryGetValue(Value.ToString(), out func))
                            {
                                FilterTypeGameSituationType3Info.TryGetValue(Value.ToString(), out func);
                            }
                            if (func == null) throw new NotImplementedException();
                            _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (func(s)));
                        }
                        break;
                    case FilterTypeShotsFromAndPushBall:
                        {
                            Func<HeatMapShot, bool> func;

                            // The shots-from table is checked before the push-ball table; a label
                            // in neither throws below.
                            if (!FilterTypeShotsFromInfo.TryGetValue(Value.ToString(), out func))
                            {
                                FilterTypePushBallInfo.TryGetValue(Value.ToString(), out func);
                            }
                            if (func == null) throw new NotImplementedException();
                            _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) => (func(s)));
                        }
                        break;
                    case FilterTypeShotTime:
                        _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) =>
                        {
                            // The literal must wrap a HeatMapShotQuarterTimeRange, otherwise the
                            // cast throws.
                            HeatMapShotQuarterTimeRange t = (HeatMapShotQuarterTimeRange)((ComparableObjectWrapper)v).OriginalObject;
                            // The quarter must match by name first, then Time must lie within the
                            // inclusive bounds, with a null bound left open. For example, a range
                            // with MinTime null and MaxTime 5 passes a shot at Time 3 in that
                            // quarter and rejects one at Time 3 in another quarter.
                            if (s.QuarterString == t.Name)
                                if ((t.MinTime == null || s.Time >= t.MinTime) && (t.MaxTime == null || s.Time <= t.MaxTime))
                                    return true;
                            return false;
                        });
                        break;
                    case FilterTypeShotSpread:
                        _filterFunc = new Func<HeatMapShot, IComparable, bool>((s, v) =>
                        {
                            // The literal must wrap a HeatMapRangeFilterNullIntValue. Its bounds
                            // are inclusive and a null bound is open; unlike the distance test,
                            // non-attempts are not rejected here.
                            HeatMapRangeFilterNullIntValue value = (HeatMapRangeFilterNullIntValue)((ComparableObjectWrapper)v).OriginalObject;
                            bool result = (
                                            (value.MinValue == null || s.iSpread >= value.MinValue)
                                            && (value.MaxValue == null || s.iSpread <= value.MaxValue));
                            return (value.Exclude) ? !result : result;
                        });
                        break;
                    default:
                        // Any field name without a case above, including ones declared among the
                        // constants, throws here on first use and leaves the cache empty.
                        throw new NotImplementedException();
                }
            }
            return _filterFunc;
        }

        public IEnumerable<HeatMapShot> FilterHeatMapShots(IEnumerable<HeatMapShot> shots)
        {
            // The delegate is built now, so an unknown field or label throws at this call, but
            // Value is read through this during enumeration, and the sequence is filtered lazily.
            Func<HeatMapShot, IComparable, bool> filterFunc = GetShotFilterFunc();
            return shots.Where(s => filterFunc(s, this.Value));
        }

        private void SeahorseItemChildrenAddFilter(SeahorseItem shItem, HeatMapZone zone)
        {
            Func<HeatMapShot, IComparable, bool> filterFunc = GetShotFilterFunc();
            // The filter is registered on the zone under the field name, the same key and flag
            // that SeahorseItemChildrenRemoveFilter later passes to RemoveFilter.
            zone.AddFilter((s) => filterFunc(s, this.Value), Field.FieldName, false);
        }

        public void SeahorseItemChildrenAddFilter(SeahorseItem shItem)
        {
            // Filters go on the data item's FiltersZone, which is the same zone the removal method
            // clears.
            SeahorseItemChildrenAddFilter(shItem, shItem.GetDataItem().FiltersZone);
        }

        /// <summary>
        /// Remove filter from SeahorseItem children with current settings
        /// </summary>
        public void SeahorseItemChildrenRemoveFilter(SeahorseItem shItem)
        {
            // Removal is keyed by the field name only, so it takes off whatever filter was added
            // under that name, whatever its value.
            shItem.GetDataItem().FiltersZone.RemoveFilter(Field.FieldName, false);
        }

        #endregion Methods

        #region Comparison and other basic methods

        public bool? IsOverlapOf(ISeahorseItemPredicate obj)
        {
            // Null is reported as no overlap, equal predicates as overlap, and null is returned
            // when the answer cannot be decided.
            if (obj == null)
                return false;
            // The cast is taken before the checks so that a predicate of another type, with a
            // matching property type, returns null below rather than being compared.
            HeatMapZoneShotsPredicate p = obj as HeatMapZoneShotsPredicate;
            if (this.Equals(obj) == true)
                return true;
            if (obj.Field == null)
                return null;
            if (Field.PropertyType != obj.Field.PropertyType)
                return false;

            if (p == null)
                return null;

            // In four operator pairings one side is made strict so that two ranges meeting at the
            // same value are not counted as overlapping. For example, this GreaterThan 5 against
            // their LessThanOrEqual 5 turns theirs into LessThan, and both tests below are then
            // false.
            PredicateOperator theirOp = p.Operator;
            PredicateOperator myOp = Operator;
            if (myOp == PredicateOperator.GreaterThanOrEqual && theirOp == PredicateOperator.Equals)
            {
                myOp = PredicateOperator.GreaterThan;
            }
            else if (myOp == PredicateOperator.GreaterThan && theirOp == PredicateOperator.LessThanOrEqual)
            {
                theirOp = PredicateOperator.LessThan;
            }
            else if (myOp == PredicateOperator.LessThanOrEqual && theirOp == PredicateOperator.GreaterThan)
            {
                myOp = PredicateOperator.LessThan;
            }
            else if (myOp == PredicateOperator.Equals && theirOp == PredicateOperator.GreaterThanOrEqual)
            {
                theirOp = PredicateOperator.GreaterThan;
            }

            // CompareValues(a, op, b) evaluates b op a, so this reads as this.Value myOp p.Value
            // or p.Value theirOp this.Value. For example, this GreaterThanOrEqual 5 and their
            // Equals 5 become 5 > 5, which is false, or 5 == 5, which is true, so the result is
            // true.
            return (CompareValues(p.Value, myOp, this.Value) || CompareValues(this.Value, theirOp, p.Value));
        }

        protected static bool CompareValues(IComparable value1, PredicateOperator op, IComparable value2)
        {
            //reverse arguments if they are of opposite classes
            IComparable firstArg = value2;
            IComparable secondArg = value1;
            // The comparison normally runs with value2 as the receiver of CompareTo. When only
            // value1 is a ComparableObjectWrapper the arguments swap, so that the wrapper's own
            // CompareTo is always called on the wrapper.
            if (!(value2 is ComparableObjectWrapper) && value1 is ComparableObjectWrapper)
            {
                firstArg = value1;
                secondArg = value2;
            }
            switch (op)
            {
                case PredicateOperator.LessThan:
                    return (firstArg.CompareTo(secondArg) < 0);
                case PredicateOperator.GreaterThan:
                    return (firstArg.CompareTo(secondArg) > 0);
                case PredicateOperator.LessThanOrEqual:
                    return (firstArg.CompareTo(secondArg) <= 0);
                case PredicateOperator.GreaterThanOrEqual:
                    return (firstArg.CompareTo(secondArg) >= 0);
                case PredicateOperator.Equals:
                    return (firstArg.CompareTo(secondArg) == 0);
                // Matches when either string is a prefix of the other, ignoring case, so "cut" and
                // "Cutter" match; if either side is not a string, the result is false.
                case PredicateOperator.StartsWith:
                    {
                        string s1 = secondArg as string;
                        string s2 = firstArg as string;
                        if (s1 == null || s2 == null)
                        {
                            return false;
                        }
                        return (((s1.StartsWith(s2, StringComparison.OrdinalIgnoreCase) || s2.StartsWith(s1, StringComparison.OrdinalIgnoreCase))));
                    }
                default:
                    // NotEquals, NotStartsWith, EndsWith and Contains fall through to false.
                    return false;
            }
        }

        /// <summary>
        /// Serializes itself into CollectionFragmentBuilder.
        /// </summary>
        public virtual void SerializePredicate(CollectionFragmentBuilder cfb)
        {
            if (cfb == null) { throw new ArgumentNullException(nameof(cfb)); }

            // The fragment is stored under the field name with the "OP.value" text, which throws
            // for operators that have no code in StringForOperator.
            cfb.AddFragmentExpression(Field.FieldName, ToString());
        }

        /// <summary>
        /// Gets an expression string for the current predicate.
        /// </summary>
        /// <returns>The expression string for the current predicate.  This will match the serialized form of the predicate.</returns>
        public override string ToString()
        {
            // Serialized and display forms are identical, so ToString throws NotSupportedException
            // for GreaterThan and the other operators without a code.
            return BuildExpressionValueString(Operator, Field, Value);
        }

        /// <summary>
        /// Method for determining if this predicate is equal to the provided object.
        /// </summary>
        public override bool Equals(object obj)
        {
            HeatMapZoneShotsPredicate expressedPredicate = obj as HeatMapZoneShotsPredicate;
            if (expressedPredicate == null)
            {
                return false;
            }
            // Field, Value and Operator must all match. When the other Value is a wrapper, its
            // Equals is used, so a wrapper is never compared through a plain value's Equals.
            return (this.Field.Equals(expressedPredicate.Field)
                       && (expressedPredicate.Value is ComparableObjectWrapper ? expressedPredicate.Value.Equals(this.Value) : this.Value.Equals(expressedPredicate.Value))
                       && (this.Operator == expressedPredicate.Operator));
        }

        /// <summary>
        /// Returns a suitable hash code based on the contents of this object.
        /// </summary>
        /// <returns>An int.</returns>
        public override int GetHashCode()
        {
            // Computed from the current values. s_operatorNames is indexed by the enum's integer
            // value, so the array must list operators in that numeric order.
            return ((Field.ToString() + Value + s_operatorNames[(int)Operator]).GetHashCode());
        }

        /// <summary>
        /// Holds the ten operator names in declaration order and gives the hash a fixed text for
        /// each operator.
        /// </summary>
        private static readonly string[] s_operatorNames = new string[]
        {
            PredicateOperator.LessThan.ToString(),
            PredicateOperator.GreaterThan.ToString(),
            PredicateOperator.LessThanOrEqual.ToString(),
            PredicateOperator.GreaterThanOrEqual.ToString(),
            PredicateOperator.Equals.ToString(),
            PredicateOperator.NotEquals.ToString(),
            PredicateOperator.StartsWith.ToString(),
            PredicateOperator.NotStartsWith.ToString(),
            PredicateOperator.EndsWith.ToString(),
            PredicateOperator.Contains.ToString()
        };

        public static string StringForOperator(PredicateOperator op)
        {
            // Only LT, LE, GE and EQ have codes, and OperatorForString reverses exactly these
            // four.
            switch (op)
            {
                case PredicateOperator.LessThan:
                    return "LT";
                case PredicateOperator.LessThanOrEqual:
                    return "LE";
                case PredicateOperator.GreaterThanOrEqual:
                    return "GE";
                case PredicateOperator.Equals:
                    return "EQ";
                default:
                    throw new NotSupportedException("ExceptionUnsupportedOperatorsInSerializedForm");
            }
        }

        public static PredicateOperator OperatorForString(string opStr)
        {
            if (string.IsNullOrEmpty(opStr))
            {
                throw new ArgumentNullException(nameof(opStr));
            }
            // Matching is case-sensitive, so "ge" throws FormatException, while null or empty text
            // throws ArgumentNullException before the switch.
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
                    {
                        throw new FormatException(string.Format(CultureInfo.CurrentCulture, "ExceptionUnsupportedOperator", opStr));
                    }
            }
        }

        public int Count(SeahorseItem shItem)
        {
            Func<HeatMapShot, IComparable, bool> filterFunc = GetShotFilterFunc();
            // Only attempted shots are counted, the attempt check runs before the field test, and
            // the argument to GetShots is the negation of the static ComputeCountOnce flag.
            return shItem.GetShots(!HeatMapZonePivotViwerPropertyBase.ComputeCountOnce)
                    .Where(s => s.iFGAttempt != 0)
                    .Where(s => filterFunc(s, Value))
                    .Count();
        }

        #endregion Comparison and other basic methods

        #region Collections for Filters

        /// <summary>
        /// Each table maps an exact, case-sensitive label to a test on one shot property; the
        /// literal's ToString must equal a key, spacing included. The tables are public, static and
        /// mutable, and GetShotFilterFunc reads them only when it builds the delegate.
        /// </summary>
        public static Dictionary<string, Func<HeatMapShot, bool>> FilterTypePlayTypeInfo = new Dictionary<string, Func<HeatMapShot, bool>>
        {
            {          "Transition", (s => s.IsTransition) },
            {          "Half Court", (s => s.IsHalfCourt)},
            {             "Spot Up", (s => s.IsSpotUp)},
            {    "Pick and Roll BH", (s => s.IsPickAndRollBallHandler)},
            {             "Post Up", (s => s.IsPostUp)},
            {           "Isolation", (s => s.IsIsolation)},
            {                 "Cut", (s => s.IsCut)},
            {             "Handoff", (s => s.IsHandoff)},
            { "Pick and Roll- Roll Man", (s => s.IsPickAndRollRollMan)},
            {   "Off. Reb.- Put Back", (s => s.IsOffensiveRebound)},
            {             "Off Screen", (s => s.IsOffScreen)},
            {          "Miscellaneous", (s => s.IsAllOtherPlays)}
        };

        /// <summary>
        /// Labels differ only by case ("2FGm" for a miss, "2FGM" for a make), so the literal's case
        /// selects which test runs.
        /// </summary>
        public static Dictionary<string, Func<HeatMapShot, bool>> FilterTypeShotResultInfo = new Dictionary<string, Func<HeatMapShot, bool>>
        {
            {      "2FGm",    (s => s.FG2Miss)},
            {      "2FGM",    (s => s.FG2Made)},
            {      "3FGm",    (s => s.FG3Miss)},
            {      "3FGM",    (s => s.FG3Made)},
            {         "+1",   (s => s.IsAndOneShot)},
            {"Blocked Shot",  (s => s.IsBlockedShot)}
        };

        /// <summary>
        /// Lists the three distance buckets whose properties the ShotDistance checkbox path also
        /// tests.
        /// </summary>
        public static Dictionary<string, Func<HeatMapShot, bool>> FilterTypeShotDistanceInfo = new Dictionary<string, Func<HeatMapShot, bool>>
        {
            {      "Short to < 17'", (s => s.IsShotDistanceShort17) },
            {    "Medium/17' to <3p", (s => s.IsShotDistanceMedium17) },
            {             "Long/3pt", (s => s.IsShotDistanceLong3pt) }
        };

        /// <summary>
        /// Two labels start with five spaces, and a literal must include those spaces to find the
        /// guarded and unguarded catch-and-shoot tests.
        /// </summary>
        public static Dictionary<string, Func<HeatMapShot, bool>> FilterTypeShotTypeInfo = new Dictionary<string, Func<HeatMapShot, bool>>
        {
            {               "Jumper", (s => s.IsShotTypeJumper) },
            {        "Dribble Jumper", (s => s.IsDribbleJumper) },
            {  "Catch and Shoot Jumpers", (s => s.IsCatchAndShoot)},
            {         "     Guarded", (s => s.IsCatchAndShootGuarded) },
            {       "     Unguarded", (s => s.IsCatchAndShootUnguarded)},
            {"Early Jumper (ISO, P&R)", (s => s.IsEarlyJumper) },
            {         "Running Jumper", (s => s.IsShotTypeRunningJumper) },
            {                   "Dunk", (s => s.IsShotTypeDunk) },
            {                  "Layup", (s => s.IsShotTypeLayup) },
            {         "Driving Layup", (s => s.IsShotTypeDrivingLayup) },
            {                    "Tip", (s => s.IsShotTypeTip) },
            {         "Runner/Floater", (s => s.IsShotTypeFloaterRunner) },
            {           "Hook (Post)", (s => s.IsShotTypeHook) },
            {              "Alley-oop", (s => s.IsShotTypeAlleyoop) },
            {               "Any Type", (s => s.IsShotTypeAnyType) }
        };

        public static Dictionary<string, Func<HeatMapShot, bool>> FilterTypeShotDriveDirectionInfo = new Dictionary<string, Func<HeatMapShot, bool>>
        {
            { "Drive Left", (s => s.IsDriveLeft) },
            { "Drive Right", (s => s.IsDriveRight) },
            { "Drive Straight", (s => s.IsDriveStraight)}
        };

        /// <summary>
        /// Searched third by the combined play-type, drive-direction and post-up case, after the
        /// play-type and drive-direction tables.
        /// </summary>
        public static Dictionary<string, Func<HeatMapShot, bool>> FilterTypeShotPostUpDriveInfo = new Dictionary<string, Func<HeatMapShot, bool>>
        {
            { "Drive Middle", (s => s.IsDriveMiddle) },
            { "Drive Baseline", (s => s.IsDriveBaseline) }
        };

        /// <summary>
        /// Shares the label "Post Up" with the play-type table, but the two are never searched by
        /// the same case, so no conflict arises.
        /// </summary>
        public static Dictionary<string, Func<HeatMapShot, bool>> FilterTypeShotDerivedFromInfo = new Dictionary<string, Func<HeatMapShot, bool>>
        {
            { "Pick and Roll", (s => s.IsDerivedFromPickAndRoll) },
            { "Post Up", (s => s.IsDerivedFromPostUp) },
            { "Isolation", (s => s.IsDerivedFromIsolation) }
        };

        public static Dictionary<string, Func<HeatMapShot, bool>> FilterTypeShotAfterPassPlayTypeInfo = new Dictionary<string, Func<HeatMapShot, bool>>
        {
            { "Spot Up", (s => s.IsAfterPassPlayTypeSpotUp) },
            { "Cut", (s => s.IsAfterPassPlayTypeCut) },
            { "Rolls", (s => s.IsAfterPassPlayTypeRolls) },
            { "Pops", (s => s.IsAfterPassPlayTypePops) },
            { "Slips", (s => s.IsAfterPassPlayTypeSlips) }
        };

        /// <summary>
        /// The three game-situation tables are searched in order by GameSituations, and none of
        /// their labels repeat across tables.
        /// </summary>
        public static Dictionary<string, Func<HeatMapShot, bool>> FilterTypeGameSituationType1Info = new Dictionary<string, Func<HeatMapShot, bool>>
        {
            { "SOB", (s => s.bSideOOB) },
            { "EOB", (s => s.bEndOOB) },
            { "ATO", (s => s.bAfterTimeout) }
        };

        public static Dictionary<string, Func<HeatMapShot, bool>> FilterTypeGameSituationType2Info = new Dictionary<string, Func<HeatMapShot, bool>>
        {
            { "vs. Zone", (s => s.IsVsZoneZone) },
            { "vs. Man", (s => s.IsVsManMan) },
            { "vs. Press", (s => s.IsVsPressPress) }
        };

        public static Dictionary<string, Func<HeatMapShot, bool>> FilterTypeGameSituationType3Info = new Dictionary<string, Func<HeatMapShot, bool>>
        {
            { "Hard Double", (s => s.IsHardDouble) },
            { "Trap", (s => s.IsTrap) },
        };

        /// <summary>
        /// Searched before the push-ball table by the ShotsFromAndPushBall case.
        /// </summary>
        public static Dictionary<string, Func<HeatMapShot, bool>> FilterTypeShotsFromInfo = new Dictionary<string, Func<HeatMapShot, bool>>
        {
            { "From Assists", (s => s.IsFromAssist) }
        };

        /// <summary>
        /// Reached only when the shots-from table has no entry for the label.
        /// </summary>
        public static Dictionary<string, Func<HeatMapShot, bool>> FilterTypePushBallInfo = new Dictionary<string, Func<HeatMapShot, bool>>
        {
            { "From Half Court Offense", (s => s.IsFromHalfCourtOffense) },
            { "From Turnover", (s => s.IsFromTurnover) },
            { "From FGA", (s => s.IsFromFGA) }
        };

        #endregion Collections for Filters
    }
}
