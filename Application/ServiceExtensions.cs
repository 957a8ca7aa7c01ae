/*
 * Registers the application layer with the DI container: FluentValidation validators, MediatR
 * handlers with three pipeline behaviors, AutoMapper profiles from this assembly, a global request
 * exception handler and IHttpContextAccessor.
 */
using Application.Behaviors;
using FluentValidation;
using MediatR.Pipeline;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;
using Application.Behaviors.MediatrExceptionHandler;

namespace Application
{
    public static class ServiceExtensions
    {
        public static void AddApplicationLayer(this IServiceCollection services)
        {
            services.AddValidatorsFromAssembly(Assembly.GetExecutingAssembly());
            services.AddMediatR(config =>
            {
                config.RegisterServicesFromAssembly(typeof(ServiceExtensions).Assembly);
                // Behaviors wrap the handler in the order they are added: logging outermost, then
                // validation, then the transaction nearest the handler.
                config.AddOpenBehavior(typeof(LoggingBehavior<,>));
                config.AddOpenBehavior(typeof(ValidationBehavior<,>));
                config.AddOpenBehavior(typeof(TransactionBehavior<,>)); // Registering the transaction behavior
            });
            services.AddAutoMapper(Assembly.GetExecutingAssembly());

            // An open generic registration that closes over each request, response and exception
            // type; being transient, each resolution gets a new instance.
            services.AddTransient(typeof(IRequestExceptionHandler<,,>), typeof(GlobalRequestExceptionHandler<,,>));

            services.AddHttpContextAccessor();
        }
    }
}
