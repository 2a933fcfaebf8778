/*
 * Builds one AutoMapper configuration holding only the ModelMappingConfiguration profile and
 * registers the mapper it creates, so every resolution shares that single instance.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Web.Framework.Common.Infrastructure.Mapper;

namespace Web.Framework.Common.Infrastructure.Configuration
{
    public static class AutoMapperConfig
    {
        /// <summary>
        /// Registers one IMapper built from ModelMappingConfiguration.
        /// </summary>
        public static void AddAutoMapperConfig(IServiceCollection services)
        {
            var configuration = new MapperConfiguration(x => x.AddProfile<ModelMappingConfiguration>());
            services.AddSingleton(configuration.CreateMapper());
        }
    }
}
