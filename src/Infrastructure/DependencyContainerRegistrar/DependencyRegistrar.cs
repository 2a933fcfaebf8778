/*
 * Autofac module that registers the application services, factories and the generic repository
 * under every interface they implement, and keys the TestModel validator by the closed
 * IValidator<TestModel> type. Load runs when the module is added to a ContainerBuilder.
 */
using Autofac;
using FluentValidation;
using Web.Framework.Common.Factories;
using Web.Framework.Common.Infrastructure.Services;
using Web.Framework.Common.Infrastructure.Validators;
using Web.Framework.Common.Models;

namespace Web.Framework.Common.Infrastructure.DependencyContainerRegistrar
{
    public class DependencyRegistrar : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<HomeService>().AsImplementedInterfaces();
            builder.RegisterType<FileUploadService>().AsImplementedInterfaces();
            // Keyed rather than exposed by interface, so it is resolved only as IValidator with
            // the IValidator<TestModel> Type as the key.
            builder.RegisterType<TestModelValidator>().Keyed<IValidator>(typeof(IValidator<TestModel>));
            builder.RegisterType<MenuBuilderService>().AsImplementedInterfaces();
            builder.RegisterType<MenuBuilderModelFactory>().AsImplementedInterfaces();
            builder.RegisterType<UserService>().AsImplementedInterfaces();
            builder.RegisterType<LogsService>().AsImplementedInterfaces();
            builder.RegisterType<SecurityService>().AsImplementedInterfaces();
            builder.RegisterGeneric(typeof(Repository<>)).AsImplementedInterfaces();
            base.Load(builder);
        }
    }
}
