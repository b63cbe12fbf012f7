// Stand-in for the LandaDex product server (can't be had): an in-memory minimal API on 127.0.0.1 doing the real work
// (passwords, random Bearer tokens checked on every call, tickets, comments, attachments, status history, profile,
// uploads, daily request counts, payment orders) and refusing what only the licence/billing servers could grant: login
// answers license_valid:false without tokens, machine activation and file-work pre-validation answer 403, VIN look-up
// permissions follow is_staff, and orders are paid only through ApiStore.MarkOrderPaid (in-process, never over HTTP).
// Sessions come only from ApiStore.CreateSession. Seed: seed.json (embedded). Settings: appsettings.json (Port,
// MaintenanceMode, MaintenanceMessage, RequiredVersion), copied beside the assembly as LandaDexApi.appsettings.json.
//
// Paths chosen for the calls the first commit leaves unnamed:
//   GET  /api/v1/maintenance/status/          -> {maintenance_mode, message}
//   GET  /api/v1/auth/consulta-vin-allowed/   (Bearer) -> {partslink24_allowed}
//   GET  /api/v1/client/user-data/            (Bearer) -> {daily_requests, max_requests_per_day}
//   GET  /api/v1/version/                     -> {version}
//   POST /api/v1/files/powershift/            (Bearer) JSON {carro, motor, ano} -> file bytes; one request
//   POST /api/v1/files/powershift-db/         (Bearer) JSON {filename} -> file bytes; one request
//   POST /api/v1/files/upload/                (Bearer) multipart ingestion_type, file[, third] -> {success, upload_id}; one request
//   POST /api/v1/files/gm/                    (Bearer) JSON {motor, vin, carro, ingestion_type, dados_categoria_operacao} -> file bytes; one request
//   POST /api/v1/files/pre-validate/          (Bearer) JSON {ingestion_type} -> always 403
//   GET  /accounts/password_reset/            -> HTML form (email); POST records a registered account's request (no
//                                                mail is sent) and answers every e-mail with the same page
//   POST /api/auth/logout/                    (Bearer) -> {success}; the session's tokens are refused afterwards
//
// Run: dotnet run --project stubs/LandaDexApi   (tests host it in-process through LandaDexApiHost.Build(0)).

namespace LandaDexApi;

internal static class Program
{
    private static void Main()
    {
        LandaDexApiHost.Build(LandaDexApiHost.ConfiguredPort()).Run();
    }
}
