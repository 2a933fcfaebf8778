/*
 * AutoMapper profile that maps the Menus entity to MenuModel and back by AutoMapper's member-name
 * conventions.
 */
using AutoMapper;
using Microsoft.AspNet.Identity;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using Web.Framework.Common.Domain.Schema;
using Web.Framework.Common.Models;

namespace Web.Framework.Common.Infrastructure.Mapper
{
    public class ModelMappingConfiguration:Profile
    {
        public ModelMappingConfiguration()
        {
            CreateMap<Domain.Schema.Menus, MenuModel>();
            // The reverse map is declared on its own, so each direction can be configured
            // separately.
            CreateMap<MenuModel, Domain.Schema.Menus>();
        }
    }
}
