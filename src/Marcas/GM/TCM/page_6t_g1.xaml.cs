/*
 * Page for the 6T modules that picks the module photo and the valve and cover labels from the view
 * model's ModeloModulo. This happens only once, in the constructor, so later changes to that
 * property are not reflected.
 */
using LandaDex.ViewModels.GM;
using Prism.DryIoc;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace LandaDex.Marcas.GM.TCM
{
    public partial class page_6t_g1 : Page
    {
        private readonly string gm_6tg1_foto = "pack://application:,,,/xaml_img/6t_g1.png";
        private readonly string gm_6tg2_foto = "pack://application:,,,/xaml_img/6t_g2.png";
        private readonly string gm_6tg3_foto = "pack://application:,,,/xaml_img/6t_g3.png";

        public page_6t_g1(Page6TG1ViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            DefinirImagemModulo(viewModel?.ModeloModulo);
        }

        private void DefinirImagemModulo(string modeloModulo)
        {
            // A null view model or an empty model code returns here, leaving the XAML defaults in
            // place.
            if (gm_foto_content_page == null || string.IsNullOrEmpty(modeloModulo)) return;

            string caminhoImagem = null;
            string valvulas = "";
            string tampa = "";

            // For example, "6T_G3" gives the G3 photo, "Coloridas" valves and a "Plastico" cover,
            // while "6T_70" and "6L_50" share the G2 values. An unknown code keeps the current
            // photo but clears both labels.
            switch (modeloModulo)
            {
                case "6T_G1":
                    caminhoImagem = gm_6tg1_foto;
                    valvulas = "Pretas";
                    tampa = "Ferro";
                    break;
                case "6T_G2":
                case "6T_70":
                case "6L_50":
                    caminhoImagem = gm_6tg2_foto;
                    valvulas = "Coloridas";
                    tampa = "Ferro";
                    break;
                case "6T_G3":
                    caminhoImagem = gm_6tg3_foto;
                    valvulas = "Coloridas";
                    tampa = "Plastico";
                    break;
            }

            // Only a recognised code replaces the image.
            if (caminhoImagem != null)
                gm_foto_content_page.Source = new BitmapImage(new Uri(caminhoImagem));

            txtValvulas.Text = valvulas;
            txtTampa.Text = tampa;
        }
    }
}
