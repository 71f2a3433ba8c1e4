/*
 * Defines the shared base for ability commands. Subclasses keep their targets in fields marked
 * with the RequiredTarget attribute and fill them one card at a time through SetTarget. They act
 * on a GameBoard in Execute, revert in Undo, and reset with Clear so the same instance can be
 * reused. The base class finds the marked fields by reflection, so GetTargets and
 * RequiredTargetsCountByType work for every subclass without overrides. ShallowCopy clones a
 * command for another ability.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public abstract class BaseCommand
    {
        /// <summary>
        /// Set by subclasses whose target field holds a collection instead of a single card, as
        /// RearrangeDungeon does in its constructor.
        /// </summary>
        public bool HasCollectionTargets { get; protected set; }

        public AbilityUnit Ability { get; protected set; }

        protected BaseCommand(AbilityUnit ability)
        {
            this.Ability = ability;
        }

        public abstract override string ToString();

        public abstract void Undo(GameBoard gameboard);

        public abstract void Execute(GameBoard gameboard);

        /// <summary>
        ///     Clear all the targets of the commands in order for the reutilization of the 
        ///         command in the AbilityTransaction
        /// </summary>
        public abstract void Clear();

        public abstract void SetParameters(string[] parameters);

        public abstract bool SetTarget(ILogicCard target);

        /// <summary>
        /// Yields lazily, so the reflection runs only when the result is enumerated. A field
        /// holding an IEnumerable contributes each element that is an ILogicCard. Any other field
        /// contributes its value if that value is an ILogicCard. Null fields and non-card elements
        /// are skipped, so a command with no targets set yields nothing. For example, a BuildRoomBy
        /// with only Target2 set yields just that Boss.
        /// </summary>
        public IEnumerable<ILogicCard> GetTargets()
        {
            foreach (FieldInfo field in this.GetTargetsFieldsInfo())
            {
                object targetValue = field.GetValue(this);
                IEnumerable aggregateArray = targetValue as IEnumerable;
                if (aggregateArray != null)
                {
                    foreach (object targetAux in aggregateArray)
                    {
                        ILogicCard target = targetAux as ILogicCard;
                        if (target != null)
                        {
                            yield return target;
                        }
                    }
                }
                else
                {
                    ILogicCard target = targetValue as ILogicCard;
                    if (target != null)
                    {
                        yield return target;
                    }
                }
            }
        }

        /// <summary>
        /// Counts marked fields, not cards. A List&lt;T&gt; field counts once when T accepts
        /// targetType, however many cards it can hold. For example, ChooseCardFromHand gives 2 for
        /// typeof(Boss), and BuildRoomBy gives 1 each for typeof(Room) and typeof(Boss).
        /// </summary>
        public int RequiredTargetsCountByType(Type targetType)
        {
            return this.GetTargetsFieldsInfo().Where(
                @field =>
                    {
                        TypeInfo fieldTypeI = @field.FieldType.GetTypeInfo();
                        TypeInfo targetTypeI = targetType.GetTypeInfo();
                        // Only List<> is unwrapped. Any other collection type is compared as the
                        // field type itself.
                        if (fieldTypeI.IsGenericType && fieldTypeI.GetGenericTypeDefinition() == typeof(List<>))
                        {
                            return fieldTypeI.GenericTypeArguments[0].GetTypeInfo().IsAssignableFrom(targetTypeI);
                        }
                        else
                        {
                            return fieldTypeI.IsAssignableFrom(targetTypeI);
                        }
                    }).Count();
        }

        public BaseCommand ShallowCopy(AbilityUnit newOwner)
        {
            // MemberwiseClone copies field values, so reference fields such as RearrangeDungeon's
            // target list stay shared with the original. Only Ability is replaced.
            BaseCommand shallowCopy = (BaseCommand)this.MemberwiseClone();
            shallowCopy.Ability = newOwner;

            return shallowCopy;
        }

        internal IEnumerable<FieldInfo> GetTargetsFieldsInfo()
        {
            // GetRuntimeFields also returns non-public fields, so the RequiredTarget attribute
            // alone decides which fields are targets.
            IEnumerable<FieldInfo> publicFields = this.GetType().GetRuntimeFields();
            return publicFields.Where(@field => @field.GetCustomAttribute(typeof(RequiredTarget), true) != null);
        }
    }
}
