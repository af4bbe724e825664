/*
 * Keeps nullable uint versions for IModelState models. Each model type is registered with an
 * expression that selects a string property, and versions are then read or updated per instance.
 */
using System;
using System.Linq.Expressions;

namespace Pelberia.Data.Composition;

public interface IModelStateVersioner
{
	void RegisterModel<TModel>(Expression<Func<TModel, string>> propertyExpression) where TModel : IModelState;

	uint? GetVersion<TModel>(TModel model) where TModel : IModelState;

	void UpdateVersion<TModel>(TModel model) where TModel : IModelState;
}
