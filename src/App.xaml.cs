using System;
using System.Collections.Generic;
using System.Windows;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.Dialog;
using LandaDex.CoreServices.Navigation;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using LandaDex.ServicesInterfaces;
using LandaDex.ViewModels.Shell;
using LandaDex.Views.Shell;
using Prism.DryIoc;
using Prism.Ioc;

namespace LandaDex
{
    /// <summary>
    /// Início da aplicação: registra os serviços e as rotas, cria o shell e verifica versão e sessão
    /// </summary>
    public partial class App : PrismApplication
    {
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Serviços centrais
            containerRegistry.RegisterSingleton<IStateManager, StateManager>();
            containerRegistry.RegisterSingleton<IAuthService, AuthService>();
            containerRegistry.RegisterSingleton<INavigationService, NavigationService>();
            containerRegistry.RegisterSingleton<IDialogService, DialogService>();

            // Área do cliente
            containerRegistry.RegisterSingleton<Models.ClientArea.Services.ClientLoggingService>();
            containerRegistry.RegisterSingleton<Models.ClientArea.Services.ClientApiService>();
            containerRegistry.RegisterSingleton<Models.ClientArea.Services.ClientAreaService>();
            containerRegistry.RegisterForNavigation<Views.ClientArea.ClientDashboard, ViewModels.ClientArea.ClientDashboardViewModel>("ClientArea/Dashboard");
            containerRegistry.RegisterForNavigation<Views.ClientArea.CreateTicket, ViewModels.ClientArea.CreateTicketViewModel>("ClientArea/Tickets/Create");
            containerRegistry.RegisterForNavigation<Views.ClientArea.TicketDetails, ViewModels.ClientArea.TicketDetailViewModel>("ClientArea/Tickets/Details");
            containerRegistry.RegisterForNavigation<Views.ClientArea.Profile.UserProfile, ViewModels.ClientArea.UserProfileViewModel>("ClientArea/Profile");

            // Arquivos das marcas
            containerRegistry.RegisterSingleton<FileUploadService>();
            containerRegistry.RegisterSingleton<ApiValidationService>();

            // Consulta VIN
            containerRegistry.RegisterSingleton<CoreServices.Vin.IPartslink24Service, CoreServices.Vin.Partslink24Service>();
            containerRegistry.RegisterSingleton<CoreServices.Vin.IKolhosnikiService, CoreServices.Vin.KolhosnikiService>();
            containerRegistry.RegisterSingleton<CoreServices.Vin.IKeplacaService, CoreServices.Vin.KeplacaService>();

            // Rotas de navegação (região "MainRegion")
            foreach (var route in RouteRegistry.GetAllRoutes())
                containerRegistry.RegisterForNavigation(route.Value, route.Key);
        }

        protected override Window CreateShell()
        {
            var shell = Container.Resolve<ShellView>();
            shell.DataContext = Container.Resolve<ShellViewModel>();
            return shell;
        }

        protected override async void OnInitialized()
        {
            Container.Resolve<INavigationService>().RegisterRoutes(new Dictionary<string, Type>(RouteRegistry.GetAllRoutes()));
            Container.Resolve<IStateManager>().LoadState();

            // O trabalho com arquivos usa o token da sessão atual
            var fileUploadService = Container.Resolve<FileUploadService>();
            var apiValidationService = Container.Resolve<ApiValidationService>();
            Container.Resolve<IAuthService>().AuthStateChanged += (sender, e) =>
            {
                fileUploadService.SetAuthToken(e.NewState.AccessToken);
                apiValidationService.SetAuthToken(e.NewState.AccessToken);
            };

            // Verificação de versão antes de exibir o shell (abre UpdateRequiredWindow quando necessário)
            await DataService.LoadProjectVersion();

            // Exibe o shell; ao carregar, ele faz a verificação silenciosa de sessão (login ou página inicial)
            base.OnInitialized();
        }
    }
}
