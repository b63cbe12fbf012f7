/*
 * Modal window where the user picks one device from nine cards. Each card's click handler sets two
 * capability flags and a name, and the name's setter refreshes the status text and the card
 * highlighting. Confirm needs a name and closes with DialogResult true. Cancel closes with false,
 * and the caller can then read SelectedClonador and both flags through their public getters.
 * ShowLoading and HideLoading toggle an overlay through the dispatcher, so they can be called from
 * other threads while the window is open.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LandaDex.Marcas.VAG.TCM
{
    /// <summary>
    /// Lógica interna para Clonadores.xaml
    /// </summary>
    public partial class Clonadores : Window
    {
        private SharedViewModel _viewModel;
        private string _selectedClonador;
        /// <summary>
        /// Every handler sets this together with the name. Five handlers set both flags true, three
        /// set only Is1504KBSelected, and one clears both.
        /// </summary>
        public bool Is40KBSelected { get; private set; }
        public bool Is1504KBSelected { get; private set; }

        /// <summary>
        /// The private setter means only the handlers below change the selection. Every assignment,
        /// even of the same name, reruns the indicator and card refresh.
        /// </summary>
        public string SelectedClonador
        {
            get => _selectedClonador;
            private set
            {
                _selectedClonador = value;
                UpdateSelectionVisual();
            }
        }

        public Clonadores()
        {
            InitializeComponent();
            _viewModel = new SharedViewModel();
        }

        /// <summary>
        /// Each handler follows the same pattern: flags first, then the name string. That string
        /// must match its card's Tag in XAML exactly, or the highlight will not find the card.
        /// </summary>
        private void acdp(object sender, RoutedEventArgs e)
        {
            Is40KBSelected = false;
            Is1504KBSelected = true;
            SelectedClonador = "ACDP";
        }

        private void eaata(object sender, RoutedEventArgs e)
        {
            Is40KBSelected = true;
            Is1504KBSelected = true;
            SelectedClonador = "EAATA";
        }

        private void fc200(object sender, RoutedEventArgs e)
        {
            Is40KBSelected = false;
            Is1504KBSelected = true;
            SelectedClonador = "FC-200";
        }

        private void flex(object sender, RoutedEventArgs e)
        {
            Is40KBSelected = false;
            Is1504KBSelected = true;
            SelectedClonador = "FLEX";
        }

        private void launch(object sender, RoutedEventArgs e)
        {
            Is40KBSelected = true;
            Is1504KBSelected = true;
            SelectedClonador = "LAUNCH";
        }

        private void pcmflash(object sender, RoutedEventArgs e)
        {
            Is40KBSelected = false;
            Is1504KBSelected = false;
            SelectedClonador = "PCM FLASH";
        }

        private void thinkcar(object sender, RoutedEventArgs e)
        {
            Is40KBSelected = true;
            Is1504KBSelected = true;
            SelectedClonador = "THINKCAR";
        }

        private void topdon(object sender, RoutedEventArgs e)
        {
            Is40KBSelected = true;
            Is1504KBSelected = true;
            SelectedClonador = "TOPDON";
        }

        private void obdstar(object sender, RoutedEventArgs e)
        {
            Is40KBSelected = true;
            Is1504KBSelected = true;
            SelectedClonador = "OBDSTAR";
        }

        private void ConfirmarSelecao_Click(object sender, RoutedEventArgs e)
        {
            // The constructor never sets a name, so nothing is chosen until a card is clicked.
            // Until then, confirm only shows a warning and leaves the window open.
            if (string.IsNullOrEmpty(SelectedClonador))
            {
                LandaDex.CoreServices.NotificationService.ShowWarning("Por favor, selecione um clonador antes de confirmar.");
                return;
            }
            
            // Setting DialogResult is only valid when the window was opened with ShowDialog. A
            // true result tells that caller the selection can be read.
            DialogResult = true;
            Close();
        }

        private void Cancelar_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void UpdateSelectionVisual()
        {
            // If the indicator element is missing, the text update is skipped but the card
            // highlight still runs.
            if (SelectionIndicator != null)
            {
                if (!string.IsNullOrEmpty(SelectedClonador))
                {
                    SelectionIndicator.Text = $"Clonador selecionado: {SelectedClonador}";
                    SelectionIndicator.Foreground = System.Windows.Media.Brushes.Green;
                }
                else
                {
                    SelectionIndicator.Text = "Nenhum clonador selecionado";
                    SelectionIndicator.Foreground = System.Windows.Media.Brushes.Gray;
                }
            }
            
            // Aplica efeito visual aos cards de seleção
            ApplySelectionEffectToCards();
        }

        private void ApplySelectionEffectToCards()
        {
            try
            {
                // This is a hard-coded list of the nine card elements. A new card added in XAML
                // must also be added here, with a matching Tag and handler.
                var allCards = new[] { acdp_card, eaata_card, fc200_card, flex_card, launch_card, pcmflash_card, thinkcar_card, topdon_card, obdstar_card };
                
                foreach (var card in allCards)
                {
                    if (card != null)
                    {
                        // Remove destaque de todos os cards
                        ElevationAssist.SetElevation(card, Elevation.Dp2);
                        card.Background = System.Windows.Media.Brushes.Transparent;
                        card.BorderBrush = System.Windows.Media.Brushes.LightGray;
                        
                        // Aplica destaque ao card selecionado
                        if (card.Tag?.ToString() == SelectedClonador)
                        {
                            ElevationAssist.SetElevation(card, Elevation.Dp12);
                            card.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(76, 175, 80));
                            card.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(56, 142, 60));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while styling is only written to debug output. The selection is
                // already stored, so confirm still works.
                System.Diagnostics.Debug.WriteLine($"Erro ao aplicar efeito de seleção: {ex.Message}");
            }
        }
        
        // Métodos para controlar o loading visual
        public void ShowLoading(string message = "Gerando arquivos...")
        {
            // Dispatcher.Invoke runs the update on the UI thread and blocks the calling thread
            // until it finishes, so background work can call this directly.
            this.Dispatcher.Invoke(() =>
            {
                if (LoadingMessage != null)
                    LoadingMessage.Text = message;
                if (LoadingOverlay != null)
                    LoadingOverlay.Visibility = Visibility.Visible;
            });
        }
        
        public void HideLoading()
        {
            // Only collapses the overlay. The last message text is left in place until the next
            // ShowLoading replaces it.
            this.Dispatcher.Invoke(() =>
            {
                if (LoadingOverlay != null)
                    LoadingOverlay.Visibility = Visibility.Collapsed;
            });
        }
    }
}
