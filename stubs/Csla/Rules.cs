// Stand-in for CSLA .NET (namespaces Csla.Rules and Csla.Rules.CommonRules): business rules, their results and the common rules.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Csla.Core;

namespace Csla.Rules
{
	public enum RuleSeverity
	{
		Error,
		Warning,
		Information,
	}

	/// <summary>A business rule.</summary>
	public interface IBusinessRule
	{
		IPropertyInfo PrimaryProperty { get; }
		List<IPropertyInfo> InputProperties { get; }
		List<IPropertyInfo> AffectedProperties { get; }
		string RuleName { get; }
		void Execute(IRuleContext context);
	}

	/// <summary>What a rule sees while it runs, and where it puts its results.</summary>
	public interface IRuleContext
	{
		object Target { get; }
		IBusinessRule Rule { get; }
		/// <summary>The values of the rule's input properties.</summary>
		Dictionary<IPropertyInfo, object> InputPropertyValues { get; }
		void AddErrorResult(string description);
		void AddErrorResult(IPropertyInfo property, string description);
		void AddWarningResult(string description);
		void AddInformationResult(string description);
	}

	/// <summary>Base of the business rules.</summary>
	public abstract class BusinessRule : IBusinessRule
	{
		private IPropertyInfo m_primaryProperty;

		protected BusinessRule()
		{
		}

		protected BusinessRule(IPropertyInfo primaryProperty)
		{
			PrimaryProperty = primaryProperty;
		}

		/// <summary>The property the rule belongs to; it runs when that property changes. Also an input property.</summary>
		public virtual IPropertyInfo PrimaryProperty
		{
			get { return m_primaryProperty; }
			set
			{
				m_primaryProperty = value;
				if (value != null && !InputProperties.Contains(value))
					InputProperties.Add(value);
			}
		}

		public List<IPropertyInfo> InputProperties { get; } = new List<IPropertyInfo>();

		/// <summary>Properties whose rules run after this rule, when its primary property changes.</summary>
		public List<IPropertyInfo> AffectedProperties { get; } = new List<IPropertyInfo>();

		public virtual string RuleName => GetType().Name + (PrimaryProperty == null ? string.Empty : "/" + PrimaryProperty.Name);

		protected abstract void Execute(IRuleContext context);

		void IBusinessRule.Execute(IRuleContext context) => Execute(context);
	}

	/// <summary>One result of a rule that failed.</summary>
	[Serializable]
	public class BrokenRule
	{
		internal BrokenRule(IBusinessRule rule, string property, string description, RuleSeverity severity)
		{
			Rule = rule;
			RuleName = rule.RuleName;
			Property = property;
			Description = description;
			Severity = severity;
		}

		internal IBusinessRule Rule { get; }
		public string RuleName { get; }
		/// <summary>The name of the property the result is about, or null for the object.</summary>
		public string Property { get; }
		public string Description { get; }
		public RuleSeverity Severity { get; }

		public override string ToString() => Description;
	}

	/// <summary>The broken rules of one object.</summary>
	[Serializable]
	public class BrokenRulesCollection : ReadOnlyCollection<BrokenRule>
	{
		internal BrokenRulesCollection(IList<BrokenRule> list) : base(list)
		{
		}

		public int ErrorCount => this.Count(r => r.Severity == RuleSeverity.Error);
		public int WarningCount => this.Count(r => r.Severity == RuleSeverity.Warning);
		public int InformationCount => this.Count(r => r.Severity == RuleSeverity.Information);

		/// <summary>The descriptions, one a line.</summary>
		public override string ToString() => string.Join(Environment.NewLine, this.Select(r => r.Description));
	}

	/// <summary>Thrown by Save when the object is not valid.</summary>
	[Serializable]
	public class ValidationException : Exception
	{
		public ValidationException(string message) : base(message)
		{
		}
	}

	internal class RuleContext : IRuleContext
	{
		private Dictionary<IPropertyInfo, object> m_inputPropertyValues;

		internal RuleContext(object target, IBusinessRule rule)
		{
			Target = target;
			Rule = rule;
		}

		public object Target { get; }
		public IBusinessRule Rule { get; }
		internal List<BrokenRule> Results { get; } = new List<BrokenRule>();

		public Dictionary<IPropertyInfo, object> InputPropertyValues
		{
			get
			{
				// Read on first use only, because reading a property may run its getter's code.
				if (m_inputPropertyValues == null)
					m_inputPropertyValues = Rule.InputProperties.ToDictionary(p => p, p => BusinessRules.ReadValue(Target, p));
				return m_inputPropertyValues;
			}
		}

		public void AddErrorResult(string description) => Add(Rule.PrimaryProperty, description, RuleSeverity.Error);
		public void AddErrorResult(IPropertyInfo property, string description) => Add(property, description, RuleSeverity.Error);
		public void AddWarningResult(string description) => Add(Rule.PrimaryProperty, description, RuleSeverity.Warning);
		public void AddInformationResult(string description) => Add(Rule.PrimaryProperty, description, RuleSeverity.Information);

		private void Add(IPropertyInfo property, string description, RuleSeverity severity)
		{
			Results.Add(new BrokenRule(Rule, property?.Name, description, severity));
		}
	}

	/// <summary>The rules of one business object and their results.</summary>
	public class BusinessRules
	{
		private static readonly Dictionary<Type, List<Tuple<PropertyInfo, ValidationAttribute>>> s_annotations = new Dictionary<Type, List<Tuple<PropertyInfo, ValidationAttribute>>>();

		private readonly object m_target;
		private readonly List<IBusinessRule> m_rules = new List<IBusinessRule>();
		private readonly List<BrokenRule> m_brokenRules = new List<BrokenRule>();

		internal BusinessRules(object target)
		{
			m_target = target;
			BrokenRules = new BrokenRulesCollection(m_brokenRules);
		}

		internal BrokenRulesCollection BrokenRules { get; }

		public void AddRule(IBusinessRule rule)
		{
			m_rules.Add(rule);
		}

		/// <summary>Runs every rule of the object.</summary>
		public void CheckRules()
		{
			foreach (var rule in m_rules.ToArray())
				Run(rule);
		}

		/// <summary>
		/// Runs the rules of a property, then the rules of the properties those rules name as affected
		/// (for example through <see cref="CommonRules.Dependency"/>). Returns the property and the affected ones.
		/// </summary>
		public List<IPropertyInfo> CheckRules(IPropertyInfo property)
		{
			var affected = new List<IPropertyInfo> { property };
			foreach (var rule in RulesOf(property))
			{
				Run(rule);
				foreach (var p in rule.AffectedProperties)
					if (!affected.Any(a => a.Name == p.Name))
						affected.Add(p);
			}
			foreach (var p in affected.Skip(1))
				foreach (var rule in RulesOf(p))
					Run(rule);
			return affected;
		}

		private IBusinessRule[] RulesOf(IPropertyInfo property)
		{
			return m_rules.Where(r => r.PrimaryProperty != null && r.PrimaryProperty.Name == property.Name).ToArray();
		}

		private void Run(IBusinessRule rule)
		{
			m_brokenRules.RemoveAll(b => b.Rule == rule);
			var context = new RuleContext(m_target, rule);
			try
			{
				rule.Execute(context);
			}
			catch (Exception ex)
			{
				context.AddErrorResult(string.Format("{0}: {1}", rule.RuleName, ex.Message));
			}
			m_brokenRules.AddRange(context.Results);
		}

		/// <summary>Adds a rule for every DataAnnotations validation attribute on a property of the object's class.</summary>
		internal void AddDataAnnotations()
		{
			var type = m_target.GetType();
			List<Tuple<PropertyInfo, ValidationAttribute>> annotations;
			lock (s_annotations)
			{
				if (!s_annotations.TryGetValue(type, out annotations))
				{
					annotations = (from p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
								   from a in p.GetCustomAttributes<ValidationAttribute>(true)
								   select Tuple.Create(p, a)).ToList();
					s_annotations[type] = annotations;
				}
			}
			foreach (var annotation in annotations)
			{
				var property = PropertyRegistry.Find(type, annotation.Item1.Name) ?? new PropertyInfo<object>(annotation.Item1.Name);
				AddRule(new CommonRules.DataAnnotation(property, annotation.Item2));
			}
		}

		/// <summary>Reads a property of the target through its CLR property (the most derived one of that name).</summary>
		internal static object ReadValue(object target, IPropertyInfo property)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var p = t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == property.Name && x.GetIndexParameters().Length == 0 && x.CanRead);
				if (p != null)
					return p.GetValue(target);
			}
			return null;
		}
	}
}

namespace Csla.Rules.CommonRules
{
	/// <summary>When the primary property changes, the rules of the dependent properties run too.</summary>
	public class Dependency : BusinessRule
	{
		public Dependency(IPropertyInfo primaryProperty, params IPropertyInfo[] dependencyProperties) : base(primaryProperty)
		{
			AffectedProperties.AddRange(dependencyProperties);
		}

		protected override void Execute(IRuleContext context)
		{
		}
	}

	/// <summary>The property's value must not be less than a minimum.</summary>
	public class MinValue<T> : BusinessRule where T : IComparable
	{
		public MinValue(IPropertyInfo primaryProperty, T min) : base(primaryProperty)
		{
			Min = min;
		}

		public T Min { get; }

		protected override void Execute(IRuleContext context)
		{
			var value = context.InputPropertyValues[PrimaryProperty];
			if (value is IComparable comparable && comparable.CompareTo(Min) < 0)
				context.AddErrorResult(string.Format("{0} can not be less than {1}", PrimaryProperty.FriendlyName, Min));
		}
	}

	/// <summary>A DataAnnotations validation attribute of a property, run as a rule of that property.</summary>
	public class DataAnnotation : BusinessRule
	{
		public DataAnnotation(IPropertyInfo primaryProperty, ValidationAttribute attribute) : base(primaryProperty)
		{
			Attribute = attribute;
		}

		public ValidationAttribute Attribute { get; }

		public override string RuleName => base.RuleName + "/" + Attribute.GetType().Name;

		protected override void Execute(IRuleContext context)
		{
			var validationContext = new ValidationContext(context.Target, null, null)
			{
				MemberName = PrimaryProperty.Name,
				DisplayName = PrimaryProperty.FriendlyName,
			};
			var result = Attribute.GetValidationResult(context.InputPropertyValues[PrimaryProperty], validationContext);
			if (result != ValidationResult.Success)
				context.AddErrorResult(result.ErrorMessage);
		}
	}
}
