/** @file GenericObjectsBase.cs */
namespace Dravidor.Cooperative.Business
{
	using System;
	using Csla.Rules;
	using Csla.Rules.CommonRules;

	/// <summary>
	/// Base class of the <see cref="GenericObjects"/> list.
	/// </summary>
	[Serializable]
	public abstract class GenericObjectsBase<T, C> : Dravidor.Business.Csla.CoreBusinessListBase<T, C>
		where T : GenericObjectsBase<T, C>
		where C : GenericObjectBase<C>
	{
	}
}
