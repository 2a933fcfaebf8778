/*
 * Shortcuts over AutoMapper that fetch the IMapper from MVC's current dependency resolver on each
 * call, so they work only once the container is set up. Entity to model and model to entity each
 * come as a single-object Map and as an IQueryable ProjectTo, which builds the projection into the
 * query instead of loading objects.
 */
using AutoMapper;
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Mvc;
using Web.Framework.Common.Domain.Schema;
using Web.Framework.Common.Models;

namespace Web.Framework.Common.Infrastructure.Extension
{
    public static class AutoMapperHelper
    {
        /// <summary>
        /// Gives a ResolveUsing call that wraps the delegate in MapFrom, so resolver receives the
        /// whole source object.
        /// </summary>
        public static void ResolveUsing<TSource, TDestination, TMember, TResult>(this IMemberConfigurationExpression<TSource, TDestination, TMember> member,Func<TSource, TResult> resolver) => member.MapFrom(src => resolver(src));


        /// <summary>
        /// The overload is picked by static type: IQueryable&lt;IBaseEntity&gt; maps entity to
        /// model, IQueryable&lt;BaseModel&gt; maps model to entity.
        /// </summary>
        public static IQueryable<TDestination> ToModel<TDestination>(this IQueryable<IBaseEntity> query) where TDestination : BaseModel
        {
            return DependencyResolver.Current.GetService<IMapper>().ProjectTo<TDestination>(query);
        }
        public static TDestination ToModel<TDestination>(this IBaseEntity baseEntity) where TDestination : BaseModel
        {
            return DependencyResolver.Current.GetService<IMapper>().Map<TDestination>(baseEntity);
        }
        public static IQueryable<TDestination> ToModel<TDestination>(this IQueryable<BaseModel> query) where TDestination : IBaseEntity
        {
            return DependencyResolver.Current.GetService<IMapper>().ProjectTo<TDestination>(query);
        }
        public static TDestination ToModel<TDestination>(this BaseModel baseEntity) where TDestination : IBaseEntity
        {
            return DependencyResolver.Current.GetService<IMapper>().Map<TDestination>(baseEntity);
        }


    }
}
