/*
 * Drives a three-step modal form that collects a Brazilian CPF or CNPJ and then a postal address,
 * and exposes the accepted values through properties that only the dialog itself can set. Step 1
 * checks the document's check digits locally and, for a CNPJ, queries public registry APIs that
 * may also prefill the address. Step 2 looks up a CEP on ViaCEP, and step 3 gathers the house
 * number and confirms city and state. The flags _documentoValido and _enderecoValido carry
 * progress between steps, and editing an earlier step clears them and relocks later panels through
 * BloqueiarEtapas and AtualizarIndicadores. SaveButton_Click sets DialogResult to true only after
 * the required fields are non-blank, so callers should read the properties only after a true
 * result.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace LandaDex.Views.Auth;

public partial class DocumentoFiscalDialog : Window
{
    /// <summary>
    /// Shared by every dialog instance as a static client. The 10-second timeout is the only limit
    /// on the CEP lookup, which passes no token of its own; the CNPJ queries add a shorter 8-second
    /// token.
    /// </summary>
    private static readonly HttpClient _http = new()
    {
        Timeout = TimeSpan.FromSeconds(10)
    };

    /// <summary>
    /// Set only when BtnVerificar_Click accepts the document, and cleared when the type or the text
    /// changes.
    /// </summary>
    private bool _documentoValido; // etapa 1 concluida
    /// <summary>
    /// Set when a CEP lookup or CNPJ data fills the address; AtualizarEstadoBotao requires it
    /// before saving is enabled.
    /// </summary>
    private bool _enderecoValido;  // etapa 2 concluida

    /// <summary>
    /// Most address properties are copied from the text boxes only in SaveButton_Click, so the
    /// caller receives whatever the user left in the boxes after any lookup. CidadeIbge and
    /// RazaoSocialCnpj come straight from lookups instead.
    /// </summary>
    public string DocumentoResult { get; private set; } = string.Empty;
    /// <summary>
    /// Starts as "CPF"; TipoDocumento_Changed keeps it in step with the radio buttons, and it also
    /// appears in the check-digit error message.
    /// </summary>
    public string TipoDocumento { get; private set; } = "CPF";
    public string Cep { get; private set; } = string.Empty;
    public string Logradouro { get; private set; } = string.Empty;
    public string Numero { get; private set; } = string.Empty;
    public string Complemento { get; private set; } = string.Empty;
    public string Bairro { get; private set; } = string.Empty;
    public string Cidade { get; private set; } = string.Empty;
    /// <summary>
    /// Has no text box of its own and is filled only from ViaCEP or CNPJ JSON, so it stays empty
    /// when neither source supplies it.
    /// </summary>
    public string CidadeIbge { get; private set; }  = string.Empty;
    public string Estado { get; private set; } = string.Empty;
    public string RazaoSocialCnpj { get; private set; } = string.Empty;

    private bool _isCnpj => RadioCnpj.IsChecked == true;
    /// <summary>
    /// Digit count for the selected type, 14 for CNPJ and 11 for CPF. It caps pastes and decides
    /// when the text is complete enough to check.
    /// </summary>
    private int _tamanhoEsperado => _isCnpj ? 14 : 11;

    public DocumentoFiscalDialog()
    {
        InitializeComponent();
        DocumentoTextBox.Focus();
    }

    // ==================== ETAPA 1: DOCUMENTO ====================

    private void TipoDocumento_Changed(object sender, RoutedEventArgs e)
    {
        // Skips the reset while the named controls are still null, so the handler tolerates being
        // raised before InitializeComponent has created them.
        if (DocumentoTextBox == null) return;

        // Switching type discards the entered digits and all progress, because a number built for
        // one type has a different length and check for the other.
        _documentoValido = false;
        _enderecoValido = false;
        DocumentoTextBox.Text = string.Empty;
        ResultDocPanel.Visibility = Visibility.Collapsed;
        LoadingDocPanel.Visibility = Visibility.Collapsed;
        BtnVerificar.IsEnabled = false;

        BloqueiarEtapas(2, 3);
        AtualizarIndicadores(1);

        if (_isCnpj)
        {
            // MaxLength limits only typed input; pastes are truncated separately in
            // Documento_Pasting.
            DocumentoTextBox.MaxLength = 14;
            MaterialDesignThemes.Wpf.HintAssist.SetHint(DocumentoTextBox, "CNPJ (apenas 14 numeros)");
            TipoDocumento = "CNPJ";
        }
        else
        {
            DocumentoTextBox.MaxLength = 11;
            MaterialDesignThemes.Wpf.HintAssist.SetHint(DocumentoTextBox, "CPF (apenas 11 numeros)");
            TipoDocumento = "CPF";
        }
        DocumentoTextBox.Focus();
    }

    private void Documento_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Rejects any typed text that is not made up entirely of digits. Pasting does not go
        // through this event, which is why Documento_Pasting exists.
        e.Handled = !Regex.IsMatch(e.Text, @"^\d+$");
    }

    private void Documento_Pasting(object sender, DataObjectPastingEventArgs e)
    {
        if (e.DataObject.GetDataPresent(typeof(string)))
        {
            // Strips non-digits, cancels the default paste and appends the digits to the end of
            // the current text, truncated to the expected length. For example, with "123" typed in
            // CPF mode, pasting "456.789.012-34" yields 14 digits that are cut to "12345678901".
            var pasted = Regex.Replace((string)e.DataObject.GetData(typeof(string))!, @"\D", "");
            // A paste with no digits at all is simply dropped.
            if (pasted.Length == 0) { e.CancelCommand(); return; }
            e.CancelCommand();
            var combined = DocumentoTextBox.Text + pasted;
            if (combined.Length > _tamanhoEsperado)
                combined = combined[.._tamanhoEsperado];
            DocumentoTextBox.Text = combined;
            DocumentoTextBox.CaretIndex = combined.Length;
        }
        else e.CancelCommand();
    }

    private void Documento_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        // Mudou o texto: reseta validacao
        _documentoValido = false;
        // Any edit invalidates an earlier verification and relocks steps 2 and 3, so the user must
        // verify again.
        ResultDocPanel.Visibility = Visibility.Collapsed;
        BloqueiarEtapas(2, 3);
        AtualizarIndicadores(1);

        var texto = DocumentoTextBox.Text;
        var len = texto.Length;
        // Check digits are computed only when the length matches exactly; shorter text just keeps
        // the verify button disabled.
        var completo = len == _tamanhoEsperado;
        var algoritmoOk = completo && (_isCnpj ? ValidarCnpj(texto) : ValidarCpf(texto));

        BtnVerificar.IsEnabled = algoritmoOk;

        // A full-length number with wrong check digits gets an immediate error, while partial
        // input only hides the result panel.
        if (completo && !algoritmoOk)
            MostrarResultadoDoc(false, $"{TipoDocumento} com digitos verificadores invalidos.");
        else if (!completo && len > 0)
            ResultDocPanel.Visibility = Visibility.Collapsed;
    }

    private async void BtnVerificar_Click(object sender, RoutedEventArgs e)
    {
        // The text box and type radios are disabled during verification so the document cannot
        // change while the CNPJ query is in flight.
        var doc = DocumentoTextBox.Text.Trim();
        BtnVerificar.IsEnabled = false;
        DocumentoTextBox.IsEnabled = false;
        RadioCpf.IsEnabled = false;
        RadioCnpj.IsEnabled = false;
        LoadingDocPanel.Visibility = Visibility.Visible;
        ResultDocPanel.Visibility = Visibility.Collapsed;

        try
        {
            if (_isCnpj)
            {
                // The result can be valid with json null when neither API answered and only the
                // algorithm passed; the user is then told to type the address by hand.
                var (valido, info, json) = await ConsultarCnpjAsync(doc);
                if (valido)
                {
                    _documentoValido = true;
                    DocumentoResult = doc;
                    RazaoSocialCnpj = info;
                    var msg = json != null
                        ? $"CNPJ valido: {info}"
                        : $"CNPJ valido pelo algoritmo. Preencha o endereco manualmente.";
                    MostrarResultadoDoc(true, msg);
                    DesbloquearEtapa(2);
                    AtualizarIndicadores(2);
                    // PreencherEnderecoDoJson is not awaited, so focus moves to the CEP box while
                    // its follow-up ViaCEP lookup may still be running.
                    if (json != null) PreencherEnderecoDoJson(json);
                    CepTextBox.Focus();
                }
                else
                {
                    _documentoValido = false;
                    MostrarResultadoDoc(false, info);
                    BtnVerificar.IsEnabled = true;
                }
            }
            else
            {
                // CPF: apenas algoritmo, sem consulta de nome confiavel
                _documentoValido = true;
                DocumentoResult = doc;
                MostrarResultadoDoc(true, "CPF valido pelo algoritmo dos digitos verificadores.");
                DesbloquearEtapa(2);
                AtualizarIndicadores(2);
                CepTextBox.Focus();
            }
        }
        finally
        {
            LoadingDocPanel.Visibility = Visibility.Collapsed;
            DocumentoTextBox.IsEnabled = true;
            RadioCpf.IsEnabled = true;
            RadioCnpj.IsEnabled = true;
            // The verify button is re-enabled only on failure. After a success it stays off until
            // Documento_TextChanged recomputes it.
            if (!_documentoValido) BtnVerificar.IsEnabled = true;
        }
    }

    // ==================== ETAPA 2: CEP + ENDERECO ====================

    private void Cep_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        e.Handled = !Regex.IsMatch(e.Text, @"^\d+$");
    }

    private void Cep_Pasting(object sender, DataObjectPastingEventArgs e)
    {
        if (e.DataObject.GetDataPresent(typeof(string)))
        {
            // Same digit filtering as Documento_Pasting, but with a fixed limit of 8 digits for
            // the CEP.
            var pasted = Regex.Replace((string)e.DataObject.GetData(typeof(string))!, @"\D", "");
            if (pasted.Length == 0) { e.CancelCommand(); return; }
            e.CancelCommand();
            var combined = CepTextBox.Text + pasted;
            if (combined.Length > 8) combined = combined[..8];
            CepTextBox.Text = combined;
            CepTextBox.CaretIndex = combined.Length;
        }
        else e.CancelCommand();
    }

    private void Cep_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        // Editing the CEP discards the looked-up address and locks step 3; the search button is
        // enabled only at exactly 8 digits.
        _enderecoValido = false;
        ErroCepLabel.Visibility = Visibility.Collapsed;
        EnderecoPanel.Visibility = Visibility.Collapsed;
        BloqueiarEtapas(3);
        AtualizarIndicadores(2);
        BtnBuscarCep.IsEnabled = CepTextBox.Text.Length == 8;
    }

    private async void BtnBuscarCep_Click(object sender, RoutedEventArgs e)
    {
        var cep = CepTextBox.Text.Trim();
        BtnBuscarCep.IsEnabled = false;
        LoadingCepPanel.Visibility = Visibility.Visible;
        ErroCepLabel.Visibility = Visibility.Collapsed;
        EnderecoPanel.Visibility = Visibility.Collapsed;

        try
        {
            // ConsultarCepAsync does not throw; failures arrive as ok false with the message in
            // erro.
            var (ok, logradouro, bairro, cidade, ibge, uf, erro) = await ConsultarCepAsync(cep);
            if (ok)
            {
                // These assignments overwrite any values that were prefilled from CNPJ data.
                LogradouroTextBox.Text = logradouro;
                BairroTextBox.Text = bairro;
                CidadeTextBox.Text = cidade;
                EstadoTextBox.Text = uf;
                CidadeIbge = ibge;
                EnderecoPanel.Visibility = Visibility.Visible;
                _enderecoValido = true;
                DesbloquearEtapa(3);
                AtualizarIndicadores(3);
                AtualizarEstadoBotao();
                NumeroTextBox.Focus();
            }
            else
            {
                ErroCepLabel.Text = erro;
                ErroCepLabel.Visibility = Visibility.Visible;
                // Re-enabled only on failure; after a success the button stays disabled until the
                // CEP text changes.
                BtnBuscarCep.IsEnabled = true;
            }
        }
        finally
        {
            LoadingCepPanel.Visibility = Visibility.Collapsed;
        }
    }

    // ==================== ETAPA 3: NUMERO + CIDADE ====================

    private void Numero_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) => AtualizarEstadoBotao();
    private void Cidade_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) => AtualizarEstadoBotao();

    private void AtualizarEstadoBotao()
    {
        // The null-conditional reads let this run from TextChanged handlers raised before every
        // named control exists.
        bool hasNumero = !string.IsNullOrWhiteSpace(NumeroTextBox?.Text);
        bool hasCidade = !string.IsNullOrWhiteSpace(CidadeTextBox?.Text);
        bool hasLog = !string.IsNullOrWhiteSpace(LogradouroTextBox?.Text);
        bool hasUf = !string.IsNullOrWhiteSpace(EstadoTextBox?.Text);

        // The number error is shown whenever the field is blank at the time this runs.
        ErroNumeroLabel.Visibility = hasNumero ? Visibility.Collapsed : Visibility.Visible;

        if (ErroCidadeLabel != null)
            ErroCidadeLabel.Visibility = (hasCidade || !_enderecoValido) ? Visibility.Collapsed : Visibility.Visible;

        // Logradouro and state have no error labels, but a blank value in either still blocks
        // saving.
        var allOk = _documentoValido && _enderecoValido && hasNumero && hasCidade && hasLog && hasUf;
        SaveButton.IsEnabled = allOk;
    }

    /// <summary>
    /// Rechecks the required fields at click time and returns without closing if any is blank. A
    /// blank logradouro or state stops the save without showing any label.
    /// </summary>
    private void SaveButton_Click(object sender, RoutedEventArgs e)
    {
        var n = NumeroTextBox.Text.Trim();
        var c = CidadeTextBox.Text.Trim();
        var l = LogradouroTextBox.Text.Trim();
        var u = EstadoTextBox.Text.Trim();

        // Mostra erros nos campos obrigatorios se ainda estao vazios
        var erros = false;
        if (string.IsNullOrWhiteSpace(n))
        {
            ErroNumeroLabel.Visibility = Visibility.Visible;
            erros = true;
        }
        if (string.IsNullOrWhiteSpace(c))
        {
            ErroCidadeLabel.Visibility = Visibility.Visible;
            erros = true;
        }
        if (string.IsNullOrWhiteSpace(l) || string.IsNullOrWhiteSpace(u))
            erros = true;

        if (erros) return;

        Numero = n;
        Complemento = ComplementoTextBox.Text.Trim();
        Cep = CepTextBox.Text.Trim();
        Logradouro = l;
        Bairro = BairroTextBox.Text.Trim();
        Cidade = c;
        Estado = u;

        // On a window shown with ShowDialog, setting DialogResult closes it and hands true back to
        // the caller.
        DialogResult = true;
        Close();
    }

    // ==================== HELPERS ASYNC ====================

    private async Task<(bool valido, string info, Newtonsoft.Json.Linq.JObject? json)> ConsultarCnpjAsync(string cnpj)
    {
        // 1) BrasilAPI: apenas CNPJs com situacao ATIVA sao aceitos
        try
        {
            // A missing descricao_situacao_cadastral field becomes an empty status and is
            // therefore rejected, not treated as active.
            var url = $"https://brasilapi.com.br/api/cnpj/v1/{cnpj}";
            // Each request gets its own 8-second token. A non-success status, a parse error or a
            // timeout falls through to the next source because the empty catch swallows every
            // exception.
            using var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(8));
            var resp = await _http.GetAsync(url, cts.Token);
            if (resp.IsSuccessStatusCode)
            {
                var body = await resp.Content.ReadAsStringAsync();
                var json = Newtonsoft.Json.Linq.JObject.Parse(body);
                var status = json["descricao_situacao_cadastral"]?.ToString() ?? "";
                // Falls back to the CNPJ digits as the display name when razao_social is absent.
                var rs = json["razao_social"]?.ToString() ?? cnpj;
                if (!status.Equals("ATIVA", StringComparison.OrdinalIgnoreCase))
                    return (false, $"CNPJ com situacao cadastral: {status}. Apenas CNPJs ativos sao aceitos.", null);
                return (true, rs, json);
            }
        }
        catch { }

        // 2) publica.cnpj.ws: situacao e endereco vem em "estabelecimento"
        try
        {
            var url = $"https://publica.cnpj.ws/cnpj/{cnpj}";
            using var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(8));
            var resp = await _http.GetAsync(url, cts.Token);
            if (resp.IsSuccessStatusCode)
            {
                var body = await resp.Content.ReadAsStringAsync();
                var json = Newtonsoft.Json.Linq.JObject.Parse(body);
                // Unlike the first source, a missing or empty situacao is accepted here; only a
                // non-empty value other than Ativa causes rejection.
                var situacao = json["estabelecimento"]?["situacao_cadastral"]?.ToString() ?? "";
                var rs = json["razao_social"]?.ToString() ?? cnpj;
                if (!string.IsNullOrEmpty(situacao) && !situacao.Equals("Ativa", StringComparison.OrdinalIgnoreCase))
                    return (false, $"CNPJ com situacao cadastral: {situacao}. Apenas CNPJs ativos sao aceitos.", null);

                // Normaliza json para formato compativel com PreencherEnderecoDoJson
                var est = json["estabelecimento"];
                if (est != null)
                {
                    json["logradouro"] = est["logradouro"];
                    json["numero"] = est["numero"];
                    json["complemento"] = est["complemento"];
                    json["bairro"] = est["bairro"];
                    // City name and IBGE code come from the nested cidade object and the state
                    // from estado.sigla, copied to the top-level keys that PreencherEnderecoDoJson
                    // reads.
                    json["municipio"] = est["cidade"]?["descricao"];
                    json["uf"] = est["estado"]?["sigla"];
                    json["cep"] = est["cep"];
                    json["codigo_municipio_ibge"] = est["cidade"]?["ibge_id"];
                    json["razao_social"] = rs;
                }
                return (true, rs, json);
            }
        }
        catch { }

        // 3) Fallback: valida apenas pelo algoritmo dos digitos verificadores
        if (ValidarCnpj(cnpj))
            return (true, cnpj, null);

        return (false, "CNPJ invalido (digitos verificadores incorretos).", null);
    }

    private async Task<(bool ok, string logradouro, string bairro, string cidade, string ibge, string uf, string erro)> ConsultarCepAsync(string cep)
    {
        try
        {
            var url = $"https://viacep.com.br/ws/{cep}/json/";
            // No token is passed here, so only the client's 10-second timeout applies; when it
            // expires, the TaskCanceledException catch turns it into the timeout message.
            var resp = await _http.GetAsync(url);
            var body = await resp.Content.ReadAsStringAsync();
            if (!resp.IsSuccessStatusCode)
                return (false, "", "", "", "", "", "CEP nao encontrado. Verifique e tente novamente.");

            var json = Newtonsoft.Json.Linq.JObject.Parse(body);
            // ViaCEP answers an unknown but well-formed CEP with a success status and an "erro"
            // field, so this test catches what the status check cannot.
            if (json["erro"]?.ToString().Equals("true", StringComparison.OrdinalIgnoreCase) == true)
                return (false, "", "", "", "", "", "CEP invalido ou nao encontrado.");

            // Any missing key becomes an empty string rather than null.
            return (
                true,
                json["logradouro"]?.ToString() ?? "",
                json["bairro"]?.ToString() ?? "",
                json["localidade"]?.ToString() ?? "",
                json["ibge"]?.ToString() ?? "",
                json["uf"]?.ToString() ?? "",
                ""
            );
        }
        catch (TaskCanceledException) { return (false, "", "", "", "", "", "Timeout ao buscar CEP. Tente novamente."); }
        catch (Exception ex) { return (false, "", "", "", "", "", $"Erro ao buscar CEP: {ex.Message}"); }
    }

    /// <summary>
    /// Fills the address controls from normalized CNPJ JSON and completes step 2 without a manual
    /// CEP lookup.
    /// </summary>
    private async void PreencherEnderecoDoJson(Newtonsoft.Json.Linq.JObject json)
    {
        // Preenche diretamente dos dados do CNPJ
        var cepClean = Regex.Replace(json["cep"]?.ToString() ?? "", @"\D", "");
        // Without an 8-digit CEP nothing is filled and step 3 stays locked, leaving the user to
        // search for the CEP by hand.
        if (cepClean.Length != 8) return;

        // Assigning the CEP text can raise Cep_TextChanged, which clears _enderecoValido and locks
        // step 3. The panel, the flag and the unlock are therefore set only after all the text
        // assignments.
        CepTextBox.Text = cepClean;
        LogradouroTextBox.Text = json["logradouro"]?.ToString() ?? "";
        BairroTextBox.Text = json["bairro"]?.ToString() ?? "";
        CidadeTextBox.Text = json["municipio"]?.ToString() ?? "";
        EstadoTextBox.Text = json["uf"]?.ToString() ?? "";
        CidadeIbge = json["codigo_municipio_ibge"]?.ToString() ?? "";
        NumeroTextBox.Text = json["numero"]?.ToString() ?? "";
        ComplementoTextBox.Text = json["complemento"]?.ToString() ?? "";

        EnderecoPanel.Visibility = Visibility.Visible;
        _enderecoValido = true;
        DesbloquearEtapa(3);
        AtualizarIndicadores(3);

        // Busca no ViaCEP se a cidade ainda estiver vazia
        if (string.IsNullOrWhiteSpace(CidadeTextBox.Text))
        {
            LoadingCepPanel.Visibility = Visibility.Visible;
            // The error text is discarded; on failure the fields keep their prefilled values.
            var (ok, logradouro, bairro, cidade, ibge, uf, _) = await ConsultarCepAsync(cepClean);
            LoadingCepPanel.Visibility = Visibility.Collapsed;
            if (ok)
            {
                if (string.IsNullOrWhiteSpace(LogradouroTextBox.Text)) LogradouroTextBox.Text = logradouro;
                if (string.IsNullOrWhiteSpace(BairroTextBox.Text)) BairroTextBox.Text = bairro;
                if (string.IsNullOrWhiteSpace(EstadoTextBox.Text)) EstadoTextBox.Text = uf;
                if (string.IsNullOrWhiteSpace(CidadeIbge)) CidadeIbge = ibge;
                CidadeTextBox.Text = cidade;
            }
        }
        // Final recompute so the save button reflects everything filled in above.
        AtualizarEstadoBotao();
    }

    // ==================== UI HELPERS ====================

    private void MostrarResultadoDoc(bool sucesso, string mensagem)
    {
        ResultDocPanel.Visibility = Visibility.Visible;
        ResultDocPanel.Background = sucesso
            ? new SolidColorBrush(Color.FromRgb(0xE8, 0xF5, 0xE9))   // verde claro
            : new SolidColorBrush(Color.FromRgb(0xFF, 0xEB, 0xEE));   // vermelho claro

        ResultDocIcon.Kind = sucesso
            ? MaterialDesignThemes.Wpf.PackIconKind.AccountCheck
            : MaterialDesignThemes.Wpf.PackIconKind.AccountAlert;
        ResultDocIcon.Foreground = sucesso
            ? new SolidColorBrush(Color.FromRgb(0x2E, 0x7D, 0x32))    // verde
            : new SolidColorBrush(Color.FromRgb(0xB7, 0x1C, 0x1C));   // vermelho

        // The label shares the icon's brush, so text and icon always match in color.
        ResultDocLabel.Foreground = ResultDocIcon.Foreground;
        ResultDocLabel.Text = mensagem;
    }

    private void DesbloquearEtapa(int etapa)
    {
        // Only steps 2 and 3 are handled; any other value does nothing.
        if (etapa == 2)
        {
            PanelStep2.IsEnabled = true;
            PanelStep2.Opacity = 1.0;
            // The search button follows the current CEP text, so a CEP left over from earlier can
            // be searched right away.
            BtnBuscarCep.IsEnabled = CepTextBox.Text.Length == 8;
        }
        else if (etapa == 3)
        {
            PanelStep3.IsEnabled = true;
            PanelStep3.Opacity = 1.0;
        }
    }

    /// <summary>
    /// Takes several steps at once. Locking step 2 hides the address panel but does not lock step
    /// 3, which is why callers pass both.
    /// </summary>
    private void BloqueiarEtapas(params int[] etapas)
    {
        foreach (var etapa in etapas)
        {
            if (etapa == 2)
            {
                PanelStep2.IsEnabled = false;
                PanelStep2.Opacity = 0.45;
                EnderecoPanel.Visibility = Visibility.Collapsed;
            }
            else if (etapa == 3)
            {
                PanelStep3.IsEnabled = false;
                PanelStep3.Opacity = 0.45;
                // Locking step 3 disables saving directly instead of waiting for
                // AtualizarEstadoBotao to run.
                SaveButton.IsEnabled = false;
            }
        }
    }

    private void AtualizarIndicadores(int etapaAtiva)
    {
        var red   = new SolidColorBrush(Color.FromRgb(0xD3, 0x2F, 0x2F));
        var gray  = new SolidColorBrush(Color.FromRgb(0xBD, 0xBD, 0xBD));
        var green = new SolidColorBrush(Color.FromRgb(0x2E, 0x7D, 0x32));

        Step1Circle.Background = etapaAtiva >= 1
            ? (etapaAtiva > 1 && _documentoValido ? green : red) : gray;
        Step2Circle.Background = etapaAtiva >= 2
            ? (etapaAtiva > 2 && _enderecoValido ? green : red) : gray;
        // Step 3 never turns green, because no state marks it complete before the dialog closes.
        Step3Circle.Background = etapaAtiva >= 3 ? red : gray;

        Step2Label.Foreground = etapaAtiva >= 2 ? red : gray;
        Step3Label.Foreground = etapaAtiva >= 3 ? red : gray;

        Line12Brush.Color = etapaAtiva >= 2
            ? Color.FromRgb(0xD3, 0x2F, 0x2F)
            : Color.FromRgb(0xBD, 0xBD, 0xBD);
        Line23Brush.Color = etapaAtiva >= 3
            ? Color.FromRgb(0xD3, 0x2F, 0x2F)
            : Color.FromRgb(0xBD, 0xBD, 0xBD);
    }

    // ==================== VALIDACAO ALGORITMICA ====================

    public static bool ValidarCpf(string? cpf)
    {
        if (string.IsNullOrWhiteSpace(cpf)) return false;
        // Formatted input such as dots and dashes is accepted, because non-digits are stripped
        // before the length test.
        cpf = Regex.Replace(cpf, @"\D", "");
        // Strings of one repeated digit pass the arithmetic and must be rejected here. For
        // example, eleven 1s give a first sum of 54, 54 % 11 = 10, and a digit of 1 that matches.
        if (cpf.Length != 11 || Regex.IsMatch(cpf, @"^(\d)\1{10}$")) return false;
        int[] w1 = { 10, 9, 8, 7, 6, 5, 4, 3, 2 };
        int[] w2 = { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 };
        // The first check digit weights the first nine digits, and the second weights the first
        // ten, including the first check digit; both must match.
        return cpf[9] - '0' == Digito(cpf, w1) && cpf[10] - '0' == Digito(cpf, w2);
    }

    public static bool ValidarCnpj(string? cnpj)
    {
        if (string.IsNullOrWhiteSpace(cnpj)) return false;
        cnpj = Regex.Replace(cnpj, @"\D", "");
        if (cnpj.Length != 14 || Regex.IsMatch(cnpj, @"^(\d)\1{13}$")) return false;
        int[] w1 = { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
        int[] w2 = { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
        // Same scheme as the CPF, but over the first 12 and then the first 13 digits, using the
        // CNPJ weight sequences.
        return cnpj[12] - '0' == Digito(cnpj, w1) && cnpj[13] - '0' == Digito(cnpj, w2);
    }

    /// <summary>
    /// Returns 0 when the remainder is below 2, otherwise 11 minus the remainder. For example, a
    /// sum of 100 leaves 1 and gives 0, while a sum of 105 leaves 6 and gives 5.
    /// </summary>
    private static int Digito(string nums, int[] pesos)
    {
        var soma = 0;
        for (int i = 0; i < pesos.Length; i++) soma += (nums[i] - '0') * pesos[i];
        var r = soma % 11;
        return r < 2 ? 0 : 11 - r;
    }
}
