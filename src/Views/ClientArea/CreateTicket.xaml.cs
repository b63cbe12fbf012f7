using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LandaDex.ViewModels.ClientArea;
using System.Text.RegularExpressions;

namespace LandaDex.Views.ClientArea
{
    /// <summary>
    /// Page for creating new tickets
    /// </summary>
    public partial class CreateTicket : Page
    {
        public CreateTicket()
        {
            InitializeComponent();
            
            // Subscribe to FieldValuesRestored event to update UI when ViewModel restores values
            DataContextChanged += (s, e) =>
            {
                if (e.NewValue is CreateTicketViewModel viewModel)
                {
                    viewModel.FieldValuesRestored += RestoreFieldValues;
                }
            };
        }
        
        public CreateTicketViewModel? ViewModel => (CreateTicketViewModel?)DataContext;
        
        // SISTEMA UNIVERSAL: Trata todos os eventos de campos dinâmicos
        private void DynamicField_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox && ViewModel != null)
            {
                var fieldName = textBox.Tag?.ToString();
                var currentValue = textBox.Text;
                
                if (!string.IsNullOrEmpty(fieldName))
                {
                    // Validar e aplicar restrições específicas por campo
                    var validatedValue = ValidateAndApplyFieldRestrictions(fieldName, currentValue, textBox);
                    ViewModel.UpdateFieldValue(fieldName, validatedValue);
                }
            }
        }
        
        private void DynamicField_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox comboBox && ViewModel != null)
            {
                var fieldName = comboBox.Tag?.ToString();
                var selectedValue = comboBox.SelectedItem?.ToString();
                
                if (!string.IsNullOrEmpty(fieldName))
                {
                    ViewModel.UpdateFieldValue(fieldName, selectedValue);
                }
            }
        }
        
        // Método para restaurar valores dos campos nos controles UI
        private void RestoreFieldValues()
        {
            if (ViewModel?.FieldValues == null) return;
            
            // Restaurar valores nos TextBoxes
            var textBoxes = FindVisualChildren<TextBox>(this);
            foreach (var textBox in textBoxes)
            {
                var fieldName = textBox.Tag?.ToString();
                if (!string.IsNullOrEmpty(fieldName) && ViewModel.FieldValues.ContainsKey(fieldName))
                {
                    textBox.Text = ViewModel.FieldValues[fieldName]?.ToString() ?? "";
                }
            }
            
            // Restaurar valores nos ComboBoxes
            var comboBoxes = FindVisualChildren<ComboBox>(this);
            foreach (var comboBox in comboBoxes)
            {
                var fieldName = comboBox.Tag?.ToString();
                if (!string.IsNullOrEmpty(fieldName) && ViewModel.FieldValues.ContainsKey(fieldName))
                {
                    var selectedValue = ViewModel.FieldValues[fieldName]?.ToString();
                    if (!string.IsNullOrEmpty(selectedValue))
                    {
                        comboBox.SelectedItem = selectedValue;
                    }
                }
            }
        }
        
        private static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                
                if (child is T)
                {
                    yield return (T)child;
                }
                
                foreach (var childOfChild in FindVisualChildren<T>(child))
                {
                    yield return childOfChild;
                }
            }
        }
        
        // Validar e aplicar restrições específicas por campo
        private string ValidateAndApplyFieldRestrictions(string fieldName, string currentValue, TextBox textBox)
        {
            var validatedValue = currentValue;
            
            switch (fieldName)
            {
                case "car_model":
                    // Modelo do Carro: letras e números, máximo 30 caracteres
                    validatedValue = ValidateLettersAndNumbers(currentValue, 30);
                    break;
                    
                case "car_year":
                    // Ano do Carro: apenas números, máximo 4 caracteres
                    validatedValue = ValidateNumbersOnly(currentValue, 4);
                    break;
                    
                case "part_number":
                    // Número da Peça: letras e números, máximo 20 caracteres
                    validatedValue = ValidateLettersAndNumbers(currentValue, 20);
                    break;
                    
                case "chassis_vin":
                    // Número de Identificação do Chassi: letras e números, máximo 17 caracteres
                    validatedValue = ValidateLettersAndNumbers(currentValue, 17);
                    break;
                    
                case "anydesk_id":
                    // AnyDesk ID: apenas números, máximo 10 dígitos
                    validatedValue = ValidateNumbersOnly(currentValue, 10);
                    break;
                    
                default:
                    // Outros campos: sem restrições específicas
                    validatedValue = currentValue;
                    break;
            }
            
            // Aplicar o valor validado se for diferente
            if (validatedValue != currentValue)
            {
                var cursorPosition = textBox.CaretIndex;
                textBox.Text = validatedValue;
                textBox.CaretIndex = Math.Min(cursorPosition, validatedValue.Length);
            }
            
            return validatedValue;
        }
        
        // Validar apenas números com limite de caracteres
        private string ValidateNumbersOnly(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            
            // Remover caracteres não numéricos
            var numbersOnly = Regex.Replace(value, @"[^0-9]", "");
            
            // Aplicar limite de caracteres
            if (numbersOnly.Length > maxLength)
            {
                numbersOnly = numbersOnly.Substring(0, maxLength);
            }
            
            return numbersOnly;
        }
        
        // Validar apenas letras e números com limite de caracteres
        private string ValidateLettersAndNumbers(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            
            // Manter apenas letras, números e espaços
            var lettersAndNumbers = Regex.Replace(value, @"[^a-zA-Z0-9áàâãéêíóôõúçÁÀÂÃÉÊÍÓÔÕÚÇ\s]", "");
            
            // Aplicar limite de caracteres
            if (lettersAndNumbers.Length > maxLength)
            {
                lettersAndNumbers = lettersAndNumbers.Substring(0, maxLength);
            }
            
            return lettersAndNumbers;
        }
    }
}
