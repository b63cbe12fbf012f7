/*
 * Maps route strings such as "ClientArea/Tickets/List" to the page Type that navigation should
 * create, and keeps them in one static dictionary. Initialize fills the dictionary once through
 * the grouped Register methods. Every lookup, GetAllRoutes and GetStatistics first call Initialize
 * if it has not run, so callers need no explicit setup. RegisterRoute adds or overwrites single
 * entries, and one page type may sit under several routes. GetStatistics counts keys by prefix
 * into a RouteStatistics object, whose ToString joins the counts into one line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LandaDex.Views;
using LandaDex.Marcas.VAG;
using LandaDex.Marcas.VAG.ABS;
using LandaDex.Marcas.VAG.TCM;
using LandaDex.Marcas.MB;
using LandaDex.Marcas.MB.TCM;
using LandaDex.Marcas.MB.TCM.VGS2_FDCT;
using LandaDex.Marcas.MB.ECU;
using LandaDex.Marcas.MB.ECU.FBS4;
using LandaDex.Marcas.BMW;
using LandaDex.Marcas.BMW.BCM;
using LandaDex.Marcas.BMW.ECU;
using LandaDex.Marcas.GM;
using LandaDex.Marcas.GM.TCM;
using LandaDex.Marcas.FORD;
using LandaDex.Marcas.FORD.TCM;
using LandaDex.Marcas.FORD.BCM;
using LandaDex.Marcas.VOLVO;
using LandaDex.Marcas.VOLVO.CEM;
using LandaDex.Views.Auth;
using LandaDex.Views.ClientArea;
using LandaDex.Views.ClientArea.Tickets;
using LandaDex.Views.ClientArea.Profile;
using LandaDex.Views.Consulta;

namespace LandaDex.CoreServices.Navigation
{
    /// <summary>
    /// Registro centralizado de todas as rotas de navegação da aplicação.
    /// </summary>
    public static class RouteRegistry
    {
        /// <summary>
        /// Keys use the default string comparer, which is ordinal and case-sensitive, so a
        /// lowercase spelling of a route does not find the registered one. Routes added through
        /// RegisterRoute live here alongside the built-in ones.
        /// </summary>
        private static readonly Dictionary<string, Type> _routes = new Dictionary<string, Type>();
        /// <summary>
        /// This flag is set only at the end of Initialize. If a Register method throws, it stays
        /// false, and the next lookup starts again from a cleared dictionary.
        /// </summary>
        private static bool _isInitialized = false;

        /// <summary>
        /// Inicializa o registro com todas as rotas da aplicação
        /// </summary>
        public static void Initialize()
        {
            // Returning early keeps routes added after the first initialization, because a second
            // full run would clear them.
            if (_isInitialized)
                return;

            // Clearing here drops any route added through RegisterRoute before the first
            // initialization. Manual routes must therefore be registered after Initialize, or
            // after a lookup that triggers it.
            _routes.Clear();

            // ==================== ROTAS PRINCIPAIS ====================
            RegisterHomeAndSpecialRoutes();
            RegisterVAGRoutes();
            RegisterMBRoutes();
            RegisterBMWRoutes();
            RegisterGMRoutes();
            RegisterFordRoutes();
            RegisterVolvoRoutes();
            RegisterClientAreaRoutes();
            RegisterConsultaRoutes();

            _isInitialized = true;
        }

        /// <summary>
        /// Obtém todas as rotas registradas
        /// </summary>
        public static IReadOnlyDictionary<string, Type> GetAllRoutes()
        {
            if (!_isInitialized)
                Initialize();

            // The caller gets the live dictionary behind a read-only interface, so later
            // RegisterRoute calls show up in it.
            return _routes;
        }

        /// <summary>
        /// Registra uma nova rota manualmente
        /// </summary>
        public static void RegisterRoute(string route, Type pageType)
        {
            // An empty route also throws ArgumentNullException, not ArgumentException.
            if (string.IsNullOrEmpty(route))
                throw new ArgumentNullException(nameof(route));
            
            if (pageType == null)
                throw new ArgumentNullException(nameof(pageType));

            // A duplicate key is not an error: the debug message is written, and the next step
            // replaces the old type with the new one.
            if (_routes.ContainsKey(route))
                System.Diagnostics.Debug.WriteLine($"[RouteRegistry] Rota '{route}' já existe. Sobrescrevendo...");

            _routes[route] = pageType;
        }

        /// <summary>
        /// Obtém o tipo da página para uma rota específica
        /// </summary>
        public static Type? GetPageType(string route)
        {
            if (!_isInitialized)
                Initialize();

            // A missing route yields null instead of throwing. A null route string makes
            // TryGetValue throw ArgumentNullException.
            _routes.TryGetValue(route, out var pageType);
            return pageType;
        }

        /// <summary>
        /// Verifica se uma rota existe
        /// </summary>
        public static bool TryGetPageType(string route, out Type? pageType)
        {
            if (!_isInitialized)
                Initialize();

            // This is the same lookup as GetPageType, but the bool result tells a missing route
            // apart without a null check.
            return _routes.TryGetValue(route, out pageType);
        }

        // ==================== MÉTODOS DE REGISTRO ====================

        private static void RegisterHomeAndSpecialRoutes()
        {
            // These two routes are the ones GetStatistics reports through its fixed SpecialRoutes
            // value.
            RegisterRoute("Home", typeof(WelcomePage));
            RegisterRoute("LoginView", typeof(LoginView));
        }

        private static void RegisterVAGRoutes()
        {
            // VAG Principal
            RegisterRoute("VAG/Home", typeof(vag_list));

            // VAG ABS
            RegisterRoute("VAG/ABS/List", typeof(ABS_list));

            // VAG TCM - DSG
            RegisterRoute("VAG/TCM/Home", typeof(dsg_tcm_form));
            RegisterRoute("VAG/TCM/DSG/List", typeof(DSG_list));
            
            // VAG DSG DQ200
            RegisterRoute("VAG/TCM/DSG/DQ200/Edit", typeof(dsg_edit));
            RegisterRoute("VAG/TCM/DSG/DQ200/Database", typeof(dsg_database));
            RegisterRoute("VAG/TCM/DSG/DQ200/Pinout", typeof(dsg_pinout));

            // VAG DSG DQ200G2
            RegisterRoute("VAG/TCM/DSG/DQ200G2/Edit", typeof(dsg_edit));
            RegisterRoute("VAG/TCM/DSG/DQ200G2/Database", typeof(dsg_database));
            RegisterRoute("VAG/TCM/DSG/DQ200G2/Pinout", typeof(dsg_pinout));

            // VAG DSG DQ250
            RegisterRoute("VAG/TCM/DSG/DQ250/Edit", typeof(dsg_edit));
            RegisterRoute("VAG/TCM/DSG/DQ250/Database", typeof(dsg_database));
            RegisterRoute("VAG/TCM/DSG/DQ250/Pinout", typeof(dsg_pinout));
        }

        private static void RegisterMBRoutes()
        {
            // MB Principal
            RegisterRoute("MB/Home", typeof(mb_list));

            // MB TCM
            RegisterRoute("MB/TCM/List", typeof(mb_tcm_list));
            RegisterRoute("MB/TCM/VGS2_FDCT/Edit", typeof(fdct2));

            // MB ECU
            RegisterRoute("MB/ECU/List", typeof(mb_ecu_list));
            RegisterRoute("MB/ECU/MED17/Edit", typeof(MED17));
        }

        private static void RegisterBMWRoutes()
        {
            // BMW Principal
            RegisterRoute("BMW/Home", typeof(bmw_list));

            // BMW BCM
            RegisterRoute("BMW/BCM/List", typeof(bmw_bcm_list));
            RegisterRoute("BMW/BCM/FRM3/Edit", typeof(FRM3));

            // BMW ECU
            RegisterRoute("BMW/ECU/List", typeof(bmw_ecu_list));
            RegisterRoute("BMW/ECU/MEVD17/Edit", typeof(MEVD17));
        }

        private static void RegisterGMRoutes()
        {
            // GM Principal
            RegisterRoute("GM/Home", typeof(gm_list));

            // GM TCM
            RegisterRoute("GM/TCM/Form", typeof(gm_tcm_form));
            RegisterRoute("GM/TCM/CarrosList", typeof(carros_list));
            RegisterRoute("GM/TCM/6T_G1/Edit", typeof(page_6t_g1));
        }

        private static void RegisterFordRoutes()
        {
            // FORD Principal
            RegisterRoute("FORD/Home", typeof(ford_list));

            // FORD TCM
            RegisterRoute("FORD/TCM/List", typeof(ford_tcm_list));
            
            // FORD TCM Powershift
            RegisterRoute("FORD/TCM/Powershift/Home", typeof(powershift));
            RegisterRoute("FORD/TCM/Powershift/Tab", typeof(powershift_tab));
            RegisterRoute("FORD/TCM/Powershift/Database", typeof(powershift_db));
            RegisterRoute("FORD/TCM/Powershift/Pinout", typeof(powershift_pinagem));

            // FORD BCM
            RegisterRoute("FORD/BCM/List", typeof(ford_bcm_list));
            RegisterRoute("FORD/BCM/U3000/Edit", typeof(U3000));
        }

        private static void RegisterVolvoRoutes()
        {
            // VOLVO Principal
            RegisterRoute("VOLVO/Home", typeof(volvo_list));

            // VOLVO CEM
            RegisterRoute("VOLVO/CEM/List", typeof(volvo_cem_list));
            RegisterRoute("VOLVO/CEM/Edit", typeof(cem_page));
        }

        private static void RegisterClientAreaRoutes()
        {
            // Client Area - Dashboard
            RegisterRoute("ClientArea/Dashboard", typeof(ClientDashboard));
            
            // Client Area - Profile
            RegisterRoute("ClientArea/Profile", typeof(UserProfile));
            
            // Client Area - Tickets
            RegisterRoute("ClientArea/Tickets/List", typeof(TicketsList));
            RegisterRoute("ClientArea/Tickets/Create", typeof(CreateTicket));
            RegisterRoute("ClientArea/Tickets/Details", typeof(TicketDetails));
            
            // Client Area - Downloads
            RegisterRoute("ClientArea/Downloads", typeof(DownloadsPage));
            
            // Client Area - Forms
            RegisterRoute("ClientArea/Forms", typeof(FormsPage));
            
            // Client Area - Invoices
            RegisterRoute("ClientArea/Invoices", typeof(InvoicesPage));
            
            // Client Area - Plan
            RegisterRoute("ClientArea/Plan", typeof(PlanPage));
            
            // Client Area - Services Shop
            RegisterRoute("ClientArea/ServicesShop", typeof(ServicesShop));
        }

        private static void RegisterConsultaRoutes()
        {
            // Consulta VIN - Multimarca (Partslink24) e GM (Keplaca)
            RegisterRoute("Consulta/VIN", typeof(ConsultaVinView));

            // Consulta VIN - Kolhosniki
            RegisterRoute("Consulta/Kolhosniki", typeof(ConsultaView));
        }

        /// <summary>
        /// Obtém estatísticas do registro de rotas
        /// </summary>
        public static RouteStatistics GetStatistics()
        {
            if (!_isInitialized)
                Initialize();

            // Each prefix count rescans every key. With only the built-in routes, TotalRoutes is
            // 52. The seven prefix fields, in order, get 13, 5, 5, 4, 8, 3 and 10, which sum to
            // 48. The other 4 are Home, LoginView and the two "Consulta/" routes. SpecialRoutes is
            // the constant 2, and "Consulta/" has no field of its own, so those two routes appear
            // only in the total.
            return new RouteStatistics
            {
                TotalRoutes = _routes.Count,
                VAGRoutes = CountRoutesStartingWith("VAG/"),
                MBRoutes = CountRoutesStartingWith("MB/"),
                BMWRoutes = CountRoutesStartingWith("BMW/"),
                GMRoutes = CountRoutesStartingWith("GM/"),
                FordRoutes = CountRoutesStartingWith("FORD/"),
                VolvoRoutes = CountRoutesStartingWith("VOLVO/"),
                ClientAreaRoutes = CountRoutesStartingWith("ClientArea/"),
                SpecialRoutes = 2 // Home e LoginView
            };
        }

        /// <summary>
        /// The single-argument StartsWith compares by culture and case. The prefix must match from
        /// the first character, so "MB/" does not match a key beginning "BMW/".
        /// </summary>
        private static int CountRoutesStartingWith(string prefix)
        {
            int count = 0;
            foreach (var route in _routes.Keys)
            {
                if (route.StartsWith(prefix))
                    count++;
            }
            return count;
        }
    }

    /// <summary>
    /// Estatísticas das rotas registradas
    /// </summary>
    public class RouteStatistics
    {
        /// <summary>
        /// These are plain settable counters with no link back to the registry, so each value is a
        /// snapshot from when GetStatistics ran.
        /// </summary>
        public int TotalRoutes { get; set; }
        public int VAGRoutes { get; set; }
        public int MBRoutes { get; set; }
        public int BMWRoutes { get; set; }
        public int GMRoutes { get; set; }
        public int FordRoutes { get; set; }
        public int VolvoRoutes { get; set; }
        public int ClientAreaRoutes { get; set; }
        public int SpecialRoutes { get; set; }

        public override string ToString()
        {
            // For the built-in set this prints "Total: 52", then the seven prefix counts 13, 5, 5,
            // 4, 8, 3 and 10, then "Special: 2", separated by " | ".
            return $"Total: {TotalRoutes} | VAG: {VAGRoutes} | MB: {MBRoutes} | " +
                   $"BMW: {BMWRoutes} | GM: {GMRoutes} | Ford: {FordRoutes} | " +
                   $"Volvo: {VolvoRoutes} | ClientArea: {ClientAreaRoutes} | Special: {SpecialRoutes}";
        }
    }
}
