using System;
using System.Linq.Expressions;
using System.Reflection;

namespace BrisaVo.SDK.Extensions
{
    public static class ExpressionExtension
    {
        /// <summary>
        /// The property that a lambda such as r => r.Name reads; a value-type property comes
        /// wrapped in a conversion to object.
        /// </summary>
        public static PropertyInfo GetProperty<T>(this Expression<Func<T, object>> expression)
        {
            Expression body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return (PropertyInfo)((MemberExpression)body).Member;
        }
    }
}
