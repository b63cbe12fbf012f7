/*
 * Keeps the app's five state objects (app, auth, navigation, license, preferences) in one place
 * and stores them together as one indented JSON file under the user's roaming application-data
 * folder. Setters swap in a new object and raise StateChanged with the old and new values. Auth,
 * license and preference changes then write the file at once, while navigation changes wait for a
 * later save. LoadState must be called explicitly to read the file back, and it raises no event.
 * Save and load errors go to the debug output and are not thrown to the caller.
 */
using System;
using System.IO;
using System.Text.Json;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.Navigation;

namespace LandaDex.CoreServices.State
{
    /// <summary>
    /// متدیر حالت اپلیکیشن - مدیریت مرکزی state همه بخش‌های اپ
    /// </summary>
    public class StateManager : IStateManager
    {
        /// <summary>
        /// Replaced whole by LoadState when the file holds an AppState section; no setter exists
        /// for it, so only loading changes which object it is.
        /// </summary>
        private AppState _appState;
        /// <summary>
        /// Replaced by SetAuthState and ClearState, but LoadState writes into the existing object
        /// field by field, so values missing from the file keep whatever this object already holds.
        /// </summary>
        private AuthState _authState;
        /// <summary>
        /// Only CurrentRoute, Brand, System, Module and Operation are saved; its Parameters and
        /// back/forward stacks exist only in memory.
        /// </summary>
        private NavigationState _navigationState;
        private LicenseInfo _licenseInfo;
        private UserPreferences _preferences;

        /// <summary>
        /// Fixed at construction: app_state.json inside the Talbevio folder of the roaming
        /// application-data directory.
        /// </summary>
        private readonly string _stateFilePath;
        /// <summary>
        /// Shared by save and load: indented output, case-insensitive property matching on read,
        /// null properties left out on write, and enums written as their names.
        /// </summary>
        private readonly JsonSerializerOptions _jsonOptions;

        /// <summary>حالت فعلی اپلیکیشن</summary>
        public AppState Current => _appState;

        /// <summary>حالت احراز هویت</summary>
        public AuthState Auth => _authState;

        /// <summary>حالت ناوبری</summary>
        public NavigationState Navigation => _navigationState;

        /// <summary>اطلاعات لایسنس</summary>
        public LicenseInfo License => _licenseInfo;

        /// <summary>تنظیمات کاربر</summary>
        public UserPreferences Preferences => _preferences;

        /// <summary>رویداد تغییر حالت</summary>
        public event EventHandler<StateChangedEventArgs>? StateChanged;

        /// <summary>
        /// سازنده StateManager
        /// </summary>
        public StateManager()
        {
            // Initialize components
            _appState = new AppState();
            _authState = new AuthState();
            _navigationState = new NavigationState();
            _licenseInfo = new LicenseInfo();
            _preferences = new UserPreferences();

            // Setup state file path
            var appDataPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Talbevio"
            );

            // Creating the folder here lets SaveState write the file without checking the path
            // each time; CreateDirectory also succeeds when the folder already exists.
            if (!Directory.Exists(appDataPath))
            {
                Directory.CreateDirectory(appDataPath);
            }

            _stateFilePath = Path.Combine(appDataPath, "app_state.json");

            // Configure JSON options
            _jsonOptions = new JsonSerializerOptions
            {
                WriteIndented = true,
                PropertyNameCaseInsensitive = true,
                DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
                Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
            };
        }

        /// <summary>
        /// تنظیم حالت احراز هویت
        /// </summary>
        public void SetAuthState(AuthState state)
        {
            if (state == null)
                throw new ArgumentNullException(nameof(state));

            // The old object is kept so listeners receive both values; because the type is
            // Authentication, OnStateChanged also saves the file.
            var oldState = _authState;
            _authState = state;
            OnStateChanged(StateChangeType.Authentication, oldState, state);
        }

        /// <summary>
        /// تنظیم حالت ناوبری
        /// </summary>
        public void SetNavigationState(NavigationState state)
        {
            if (state == null)
                throw new ArgumentNullException(nameof(state));

            var oldState = _navigationState;
            _navigationState = state;
            // Navigation changes raise the event but are not in the auto-save list, so the new
            // route reaches the file only on a later SaveState call, direct or through another
            // change.
            OnStateChanged(StateChangeType.Navigation, oldState, state);
        }

        /// <summary>
        /// تنظیم اطلاعات لایسنس
        /// </summary>
        public void SetLicenseInfo(LicenseInfo info)
        {
            if (info == null)
                throw new ArgumentNullException(nameof(info));

            var oldInfo = _licenseInfo;
            _licenseInfo = info;
            OnStateChanged(StateChangeType.License, oldInfo, info);
        }

        /// <summary>
        /// تنظیم تنظیمات کاربر
        /// </summary>
        public void SetPreferences(UserPreferences preferences)
        {
            if (preferences == null)
                throw new ArgumentNullException(nameof(preferences));

            var oldPreferences = _preferences;
            _preferences = preferences;
            OnStateChanged(StateChangeType.Preferences, oldPreferences, preferences);
        }

        /// <summary>
        /// پاک کردن تمام حالت‌ها
        /// </summary>
        public void ClearState()
        {
            // Preferences and AppState are left untouched here, so the saved file still carries
            // them after the reset.
            _authState = new AuthState();
            _navigationState = new NavigationState();
            _licenseInfo = new LicenseInfo();

            // Keep preferences but clear file
            SaveState();
            // The General change carries null as the old value and a message string as the new
            // one; OnStateChanged does not save again for this type.
            OnStateChanged(StateChangeType.General, null, "State cleared");
        }

        /// <summary>
        /// ذخیره حالت در فایل
        /// </summary>
        public void SaveState()
        {
            try
            {
                // An anonymous object picks exactly what goes into the file; the auth and
                // navigation parts list chosen properties, so any others on those types are not
                // stored.
                var stateData = new
                {
                    AppState = _appState,
                    AuthState = new
                    {
                        _authState.IsAuthenticated,
                        _authState.Email,
                        _authState.Name,
                        _authState.MachineId,
                        _authState.PlanCategory,
                        _authState.SubscriptionValidUntil,
                        _authState.LastAuthenticated
                    },
                    NavigationState = new
                    {
                        _navigationState.CurrentRoute,
                        _navigationState.Brand,
                        _navigationState.System,
                        _navigationState.Module,
                        _navigationState.Operation
                    },
                    LicenseInfo = _licenseInfo,
                    Preferences = _preferences,
                    SavedAt = DateTime.Now
                };

                // With WhenWritingNull, a null Email or Brand is left out of the JSON rather than
                // written as null, which is why LoadState tests for each of those properties.
                var json = JsonSerializer.Serialize(stateData, _jsonOptions);
                // WriteAllText replaces the whole file each time; failures such as an unwritable
                // folder fall into the catch below.
                File.WriteAllText(_stateFilePath, json);
            }
            catch (Exception ex)
            {
                // Log error but don't throw - state saving shouldn't break the app
                System.Diagnostics.Debug.WriteLine($"State save error: {ex.Message}");
            }
        }

        /// <summary>
        /// بارگیری حالت از فایل
        /// </summary>
        public void LoadState()
        {
            try
            {
                // With no file, the in-memory defaults stay as they are.
                if (!File.Exists(_stateFilePath))
                    return;

                var json = File.ReadAllText(_stateFilePath);
                using var stateData = JsonDocument.Parse(json);

                // Load AppState
                if (stateData.RootElement.TryGetProperty("AppState", out var appStateElement))
                {
                    // Deserialize returns null for a JSON null, in which case a fresh AppState is
                    // used instead.
                    _appState = JsonSerializer.Deserialize<AppState>(appStateElement.GetRawText(), _jsonOptions)
                        ?? new AppState();
                }

                // Load AuthState
                if (stateData.RootElement.TryGetProperty("AuthState", out var authElement))
                {
                    // GetProperty, unlike the TryGetProperty calls around it, throws when
                    // IsAuthenticated is absent; the general catch then ends the load with
                    // AppState already replaced and every later section unchanged.
                    _authState.IsAuthenticated = authElement.GetProperty("IsAuthenticated").GetBoolean();
                    if (authElement.TryGetProperty("Email", out var email))
                        _authState.Email = email.GetString();
                    if (authElement.TryGetProperty("Name", out var name))
                        _authState.Name = name.GetString();
                    if (authElement.TryGetProperty("MachineId", out var machineId))
                        _authState.MachineId = machineId.GetString();
                    if (authElement.TryGetProperty("PlanCategory", out var plan))
                        _authState.PlanCategory = plan.GetString();
                    // Only a string that DateTime.TryParse accepts is used; anything else leaves
                    // the current value. Example: "2030-05-01T18:30:00" is stored as 2030-05-01 at
                    // midnight because of .Date.
                    if (authElement.TryGetProperty("SubscriptionValidUntil", out var validUntil)
                        && validUntil.ValueKind == System.Text.Json.JsonValueKind.String
                        && DateTime.TryParse(validUntil.GetString(), out var validUntilDate))
                    {
                        _authState.SubscriptionValidUntil = validUntilDate.Date;
                    }
                    // GetDateTime accepts only ISO 8601 text and throws otherwise, which stops the
                    // load the same way as a missing IsAuthenticated.
                    if (authElement.TryGetProperty("LastAuthenticated", out var lastAuth))
                        _authState.LastAuthenticated = lastAuth.GetDateTime();
                }

                // Load NavigationState
                if (stateData.RootElement.TryGetProperty("NavigationState", out var navElement))
                {
                    // Values are written into the existing navigation object, so its stacks and
                    // Parameters keep whatever they held before the load.
                    if (navElement.TryGetProperty("CurrentRoute", out var route))
                        _navigationState.CurrentRoute = route.GetString();
                    if (navElement.TryGetProperty("Brand", out var brand))
                        _navigationState.Brand = brand.GetString();
                    if (navElement.TryGetProperty("System", out var system))
                        _navigationState.System = system.GetString();
                    if (navElement.TryGetProperty("Module", out var module))
                        _navigationState.Module = module.GetString();
                    if (navElement.TryGetProperty("Operation", out var operation))
                        _navigationState.Operation = operation.GetString();
                }

                // Load LicenseInfo
                if (stateData.RootElement.TryGetProperty("LicenseInfo", out var licenseElement))
                {
                    _licenseInfo = JsonSerializer.Deserialize<LicenseInfo>(licenseElement.GetRawText(), _jsonOptions)
                        ?? new LicenseInfo();
                }

                // Load Preferences
                if (stateData.RootElement.TryGetProperty("Preferences", out var prefsElement))
                {
                    _preferences = JsonSerializer.Deserialize<UserPreferences>(prefsElement.GetRawText(), _jsonOptions)
                        ?? new UserPreferences();
                }
            }
            catch (JsonException ex)
            {
                // Log error but continue with default state
                System.Diagnostics.Debug.WriteLine($"State load error: {ex.Message}");
            }
            catch (Exception ex)
            {
                // Log unexpected error
                System.Diagnostics.Debug.WriteLine($"Unexpected state load error: {ex.Message}");
            }
        }

        /// <summary>
        /// صدور رویداد تغییر حالت
        /// </summary>
        private void OnStateChanged(StateChangeType changeType, object? oldValue, object? newValue)
        {
            // Listeners run before the save, so a handler that throws stops the auto-save for that
            // change.
            StateChanged?.Invoke(this, new StateChangedEventArgs(changeType, oldValue, newValue));

            // Auto-save for certain changes
            if (changeType == StateChangeType.Authentication ||
                changeType == StateChangeType.License ||
                changeType == StateChangeType.Preferences)
            {
                // SaveState catches its own errors, so a failed write never reaches the setter's
                // caller.
                SaveState();
            }
        }

        /// <summary>
        /// بررسی آیا کاربر احراز هویت شده است
        /// </summary>
        public bool IsAuthenticated()
        {
            return _authState.IsAuthenticated;
        }

        /// <summary>
        /// دریافت فضای باقیمانده کوئوتا
        /// </summary>
        public int GetRemainingQuota()
        {
            // No floor at zero: with MaxQuota 100 and CurrentQuota 120 this returns -20.
            return _licenseInfo.MaxQuota - _licenseInfo.CurrentQuota;
        }

        /// <summary>
        /// بررسی فعال بودن feature
        /// </summary>
        public bool IsFeatureEnabled(string featureName)
        {
            return _licenseInfo.IsFeatureEnabled(featureName);
        }

        /// <summary>
        /// دریافت breadcrumb فعلی
        /// </summary>
        public string GetCurrentBreadcrumb()
        {
            return _navigationState.GetBreadcrumb();
        }

        /// <summary>
        /// به‌روزرسانی استفاده از کوئوتا
        /// </summary>
        public void UpdateQuota(int consumed)
        {
            var currentLicense = _licenseInfo;
            // currentLicense is the same object as _licenseInfo, so the event's old and new values
            // are one instance already showing the new total. Example: CurrentQuota 40 plus
            // consumed 5 gives 45; a negative consumed lowers it.
            _licenseInfo.CurrentQuota += consumed;

            // License is in the auto-save list, so each quota update rewrites the state file.
            OnStateChanged(StateChangeType.License, currentLicense, _licenseInfo);
        }

        /// <summary>
        /// ریست کوئوتا (برای admin)
        /// </summary>
        public void ResetQuota()
        {
            var currentLicense = _licenseInfo;
            // As in UpdateQuota, the old value in the event is this same object, now reading zero.
            _licenseInfo.CurrentQuota = 0;
            OnStateChanged(StateChangeType.License, currentLicense, _licenseInfo);
        }
    }
}
