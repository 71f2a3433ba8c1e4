/*
 * Builds ability parts (commands, target providers, conditions, lured and attach conditions, and
 * triggers) by reflection from a type name, a generic argument or a Type. Each string overload
 * resolves the name through FindType, a case-insensitive match against types defined in this
 * assembly, and then calls the Type overload. The Type overload calls Activator.CreateInstance
 * with the owner or owning card as the only constructor argument. For commands, target providers
 * and conditions it also hands any non-null parameters to the new object, and one shared factory
 * is reached through Instance.
 */
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Commands;
using DBMGameModel.Logic.Abilities.Conditions;
using DBMGameModel.Logic.Abilities.LuredConditions;
using DBMGameModel.Logic.Abilities.Targets;
using DBMGameModel.Logic.Abilities.Triggers;
using System;
using System.Linq;

namespace DBMGameModel.Logic
{
    public class AbilityFactory
    {
        #region Singleton

        /// <summary>
        /// Backing field for Instance; stays null until Instance is first read.
        /// </summary>
        static AbilityFactory instance;

        public static AbilityFactory Instance
        {
            get
            {
                // Created on first access and reused for every later call; the private constructor
                // keeps other code from making a second factory.
                if (instance == null)
                {
                    instance = new AbilityFactory();
                }

                return instance;
            }
        }
        #endregion

        private AbilityFactory()
        {

        }

        public BaseCommand CreateCommand(string typeString, AbilityUnit owner, string[] parameters)
        {
            // A name with no match gives null here, and Activator.CreateInstance in the Type
            // overload rejects a null type with ArgumentNullException.
            var type = this.FindType(typeString);

            return this.CreateCommand(type, owner, parameters);
        }

        public BaseCommand CreateCommand<T>(string[] parameters, AbilityUnit owner)
        {
            return this.CreateCommand(typeof(T), owner, parameters);
        }

        public BaseCommand CreateCommand(Type type, AbilityUnit owner, string[] parameters)
        {
            // The type needs a public constructor taking the AbilityUnit owner, or Activator
            // throws MissingMethodException; a type not derived from BaseCommand fails the cast
            // with InvalidCastException.
            BaseCommand commandInstance = (BaseCommand)Activator.CreateInstance(type, owner);

            // Null parameters leave the command as its constructor set it up, while an empty array
            // is still passed to SetParameters.
            if (parameters != null)
            {
                commandInstance.SetParameters(parameters);
            }

            return commandInstance;
        }

        public BaseTargetProvider CreateTargetProvider(string typeString, AbilityUnit owner, string[] parameters)
        {
            var type = this.FindType(typeString);

            return this.CreateTargetProvider(type, owner, parameters);
        }

        public BaseTargetProvider CreateTargetProvider<T>(string[] parameters, AbilityUnit owner)
        {
            return this.CreateTargetProvider(typeof(T), owner, parameters);
        }

        public BaseTargetProvider CreateTargetProvider(Type type, AbilityUnit owner, string[] parameters)
        {
            // Same construction rule as commands: the type needs a constructor taking the owner,
            // and it must derive from BaseTargetProvider to pass the cast.
            BaseTargetProvider commandInstance = (BaseTargetProvider)Activator.CreateInstance(type, owner);

            if (parameters != null)
            {
                commandInstance.SetParameters(parameters);
            }

            return commandInstance;
        }

        public BaseCondition CreateCondition(string typeString, AbilityUnit owner, string[] parameters)
        {
            var type = this.FindType(typeString);

            return this.CreateCondition(type, owner, parameters);
        }

        public BaseLuredCondition CreateLuredCondition(string typeString, LogicCardBase cardOwner)
        {
            var type = FindType(typeString);

            return this.CreateLuredCondition(type, cardOwner);
        }

        public BaseAttachCondition CreateAttachCondition(string typeString, LogicCardBase cardOwner)
        {
            var type = FindType(typeString);

            return this.CreateAttachCondition(type, cardOwner);
        }

        public BaseCondition CreateCondition<T>(string[] parameters, AbilityUnit owner)
        {
            return this.CreateCondition(typeof(T), owner, parameters);
        }

        public BaseCondition CreateCondition(Type type, AbilityUnit owner, string[] parameters)
        {
            // Conditions receive their parameters through Setup rather than SetParameters.
            BaseCondition transitionToEvaluate = (BaseCondition)Activator.CreateInstance(type, owner);

            if (parameters != null)
            {
                transitionToEvaluate.Setup(parameters);
            }

            return transitionToEvaluate;
        }

        public BaseLuredCondition CreateLuredCondition(Type type, LogicCardBase cardOwner)
        {
            // Lured and attach conditions are built with the owning card instead of an
            // AbilityUnit, and this factory passes them no parameters.
            BaseLuredCondition transitionToEvaluate = (BaseLuredCondition)Activator.CreateInstance(type, cardOwner);

         
            return transitionToEvaluate;
        }

        public BaseAttachCondition CreateAttachCondition(Type type, LogicCardBase cardOwner)
        {
            BaseAttachCondition transitionToEvaluate = (BaseAttachCondition)Activator.CreateInstance(type, cardOwner);


            return transitionToEvaluate;
        }

        public BaseTrigger CreateTrigger(string typeString, string[] parameters)
        {
            var type = this.FindType(typeString);

            return this.CreateTrigger(type, parameters);
        }

        public BaseTrigger CreateTrigger<T>(string[] parameters)
        {
            return this.CreateTrigger(typeof(T), parameters);
        }

        public BaseTrigger CreateTrigger(Type type, string[] parameters)
        {
            // Triggers are created through their parameterless constructor, so a trigger type
            // needs one.
            BaseTrigger triggerInstance = (BaseTrigger)Activator.CreateInstance(type);

            return triggerInstance;
        }

        private Type FindType(string typeString)
        {
            // Compares lowercased simple names without namespace, so names differing only in
            // letter case find the same type; when two types in different namespaces share a name,
            // the first one in DefinedTypes is returned. A null typeString throws inside the
            // lambda.
            var type = this.GetType().Assembly.DefinedTypes.FirstOrDefault(t => t.Name.ToLowerInvariant() == typeString.ToLowerInvariant());

            // DefinedTypes yields TypeInfo, so AsType converts the match back to a Type; null
            // passes through when nothing matched.
            return type == null ? null : type.AsType();
        }
    }
}
