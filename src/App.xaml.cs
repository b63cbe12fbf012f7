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

            // Arquivos das marcas
            containerRegistry.RegisterSingleton<FileUploadService>();
            containerRegistry.RegisterSingleton<ApiValidationService>();
            containerRegistry.Register<ViewModels.Ford.U3000ViewModel>();
            containerRegistry.Register<ViewModels.MB.FDCT2ViewModel>();
            containerRegistry.Register<ViewModels.MB.Med17ViewModel>();
            containerRegistry.Register<ViewModels.BMW.Frm3ViewModel>();
            containerRegistry.Register<ViewModels.BMW.Mevd17ViewModel>();
            containerRegistry.Register<ViewModels.Volvo.CemPageViewModel>();

            // Consulta VIN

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

            // Verificação de versão antes de exibir o shell (abre UpdateRequiredWindow quando necessário)
            await DataService.LoadProjectVersion();

            // Exibe o shell; ao carregar, ele faz a verificação silenciosa de sessão (login ou página inicial)
            base.OnInitialized();
        }
    }
}
