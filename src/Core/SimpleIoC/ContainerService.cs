using System;
using System.Collections.Generic;

namespace Resto.Front.Api.DeliveryHistoryPlugin.Core.SimpleIoC
{
    /// <summary>Простой контейнер сервисов плагина.</summary>
    public sealed class ContainerService
    {
        private readonly Dictionary<Type, Registration> registrations = new Dictionary<Type, Registration>();

        /// <summary>Контейнер плагина.</summary>
        public static ContainerService Instance { get; } = new ContainerService();

        /// <summary>Регистрирует фабрику сервиса. Повторная регистрация типа заменяет прежнюю.</summary>
        public Registration Register<T>(Func<T> factory)
        {
            var registration = new Registration(() => factory());
            registrations[typeof(T)] = registration;

            return registration;
        }

        /// <summary>Возвращает сервис. Для незарегистрированного типа бросает исключение.</summary>
        public T Resolve<T>() =>
            registrations.TryGetValue(typeof(T), out var registration)
                ? (T)registration.GetInstance()
                : throw new InvalidOperationException($"Type {typeof(T).FullName} is not registered");
    }

    /// <summary>Регистрация сервиса в контейнере.</summary>
    public sealed class Registration(Func<object> factory)
    {
        private Lazy<object> singleton;

        /// <summary>Делает сервис единственным: он создается при первом запросе.</summary>
        public void AsSingleton() => singleton = new Lazy<object>(factory);

        /// <summary>Возвращает экземпляр сервиса.</summary>
        public object GetInstance() => singleton != null ? singleton.Value : factory();
    }
}
