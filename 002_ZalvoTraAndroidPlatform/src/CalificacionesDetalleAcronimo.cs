/*
 * Shows a dialog with the detail of one grade row: the group minimum, maximum and average, plus
 * the cp, effort, pa, ex and exx columns, each in its own layout row. The row comes in through the
 * constructor and is also stored as JSON in the fragment arguments, so OnActivityCreated can
 * restore it when Android recreates the fragment with the empty constructor. OnCreateView binds
 * the views first. OnActivityCreated then builds the controllers and calls setUIElements, which
 * reads the selected student from session variables, loads that student's level config and
 * aliases, and shows or hides each row.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views.InputMethods;
using AndroidX.AppCompat.App;
using Android.Views;
using Android.Widget;
using Autofac;
using AndroidX.Fragment.App;
using Android.App;
using Android.Graphics.Drawables;
using Android.Provider;
using Android.Database;
using ZalvoTra.AL;
using Newtonsoft.Json;

namespace ZalvoTra.AndroidPlatform
{
	[Activity(Label = "CalificacionesDetalleAcronimo")]
	public class CalificacionesDetalleAcronimo : AndroidX.Fragment.App.DialogFragment
	{
		private Alumno hijoSeleccionado;
		private int idAsignaturaCalificacionesSel;
		private int periodoSel;
		private Profesor profesor;
		private Periodo periodoSeleccionado;
		/// <summary>
		/// Set by the constructor, but setUIElements replaces it with the config for the student's
		/// level before any visibility check reads it.
		/// </summary>
		private ConfigVisualizacionCalificaciones configCalificacion;
		/// <summary>
		/// The grade row being shown. The constructor fills it, or after recreation
		/// OnActivityCreated rebuilds it from the "calificacionRow" argument.
		/// </summary>
		private CalificacionesRow calificacionRow;

		private Android.Widget.Button btnAcronimo;
		private LinearLayout gminLayout;
		private LinearLayout gmaxLayout;
		private LinearLayout gpromLayout;
		private LinearLayout cpLayout;
		private LinearLayout esfLayout;
		private LinearLayout pafLayout;
		private LinearLayout exfLayout;
		private LinearLayout exxfLayout;
		/// <summary>
		/// Value views, each inside the matching layout above. A value is written only when its
		/// layout is made visible.
		/// </summary>
		private TextView txtgmin;
		private TextView txtgmax;
		private TextView txtgprom;
		private TextView txtcp;
		private TextView txtesf;
		private TextView txtpa;
		private TextView txtex;
		private TextView txtexx;

		/// <summary>
		/// Caption views for the five column rows. Their text comes from the student's aliases or
		/// from a default string resource.
		/// </summary>
		private TextView cplbl;
		private TextView esflbl;
		private TextView palbl;
		private TextView exlbl;
		private TextView exxlbl;
		private CalificacionesController calificacionesDataLayer;
		private ProfesoresController profesoresDataLayer;
		ZalvoTra.AL.VariablesSesionController vs;
		private AliasCalificacionesController aliasCalificacionesController;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			// Inflated with attachToRoot false, because the dialog fragment attaches the returned
			// view itself.
			View view = inflater.Inflate(Resource.Layout.CalificacionesDetalleAcronimo, container, false);

			gminLayout = view.FindViewById<LinearLayout>(Resource.Id.GminLayout);
			gmaxLayout = view.FindViewById<LinearLayout>(Resource.Id.GmaxLayout);
			gpromLayout = view.FindViewById<LinearLayout>(Resource.Id.GpromLayout);
			cpLayout = view.FindViewById<LinearLayout>(Resource.Id.CpLayout);
			esfLayout = view.FindViewById<LinearLayout>(Resource.Id.esfLayout);
			pafLayout = view.FindViewById<LinearLayout>(Resource.Id.pafLayout);
			exfLayout = view.FindViewById<LinearLayout>(Resource.Id.exfLayout);
			exxfLayout = view.FindViewById<LinearLayout>(Resource.Id.exxfLayout);
			txtgmin = view.FindViewById<TextView>(Resource.Id.txtgmin);
			txtgmax = view.FindViewById<TextView>(Resource.Id.txtgmax);
			txtgprom = view.FindViewById<TextView>(Resource.Id.txtgprom);
			txtcp = view.FindViewById<TextView>(Resource.Id.txtcp);
			txtesf = view.FindViewById<TextView>(Resource.Id.txtesf);
			txtpa = view.FindViewById<TextView>(Resource.Id.txtpa);
			txtex = view.FindViewById<TextView>(Resource.Id.txtex);
			txtexx = view.FindViewById<TextView>(Resource.Id.txtexx);
			btnAcronimo= view.FindViewById<Android.Widget.Button>(Resource.Id.btn_Acronimo);
			// The button does nothing but close the dialog.
			btnAcronimo.Click += (sender, e) => Dismiss();
			cplbl = view.FindViewById<TextView>(Resource.Id.cplbl);
			esflbl = view.FindViewById<TextView>(Resource.Id.esflbl);
			palbl= view.FindViewById<TextView>(Resource.Id.palbl);
			exlbl= view.FindViewById<TextView>(Resource.Id.exlbl);
			exxlbl= view.FindViewById<TextView>(Resource.Id.exxlbl);
			return view;
		}
		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			Dialog.SetTitle(Resource.String.calificaciones_info);
			calificacionesDataLayer = new CalificacionesController();
			vs = new ZalvoTra.AL.VariablesSesionController();
			profesoresDataLayer = new ProfesoresController();
			aliasCalificacionesController = new AliasCalificacionesController();
			// On first creation the constructor has already set the row. After recreation through
			// the empty constructor the field is null, so the row is rebuilt from the JSON
			// argument.
			if (calificacionRow == null && Arguments != null)
				calificacionRow = JsonConvert.DeserializeObject<CalificacionesRow>(Arguments.GetString("calificacionRow"));
			// Must run after OnCreateView has bound the views and after the controllers above
			// exist, since setUIElements uses both.
			setUIElements();
			base.OnActivityCreated(savedInstanceState);
		}
		string tipoCalificacion = "nota";
		/// <summary>
		/// The row is serialized into Arguments because fields set here are lost when Android
		/// recreates the fragment, while the argument bundle is kept.
		/// </summary>
		public CalificacionesDetalleAcronimo(CalificacionesRow _calificacionesRow, ConfigVisualizacionCalificaciones _configuracioncalificaciones)
		{
			calificacionRow = _calificacionesRow;
			configCalificacion = _configuracioncalificaciones;
			Bundle args = new Bundle();
			args.PutString("calificacionRow", JsonConvert.SerializeObject(_calificacionesRow));
			Arguments = args;
		}

		/// <summary>
		/// Used by Android when it recreates the fragment. The row then comes from Arguments in
		/// OnActivityCreated.
		/// </summary>
		public CalificacionesDetalleAcronimo()
		{
		}

		private void setUIElements()
		{
			MenuController _mc = new ZalvoTra.AL.MenuController();
			// The student id is read from the session, with -1 as the default when none is stored.
			hijoSeleccionado = _mc.getAlumno(vs.GetInt(vs.ID_ALUMNO, -1));
			// Aliases are looked up per student. A null alias field makes its caption fall back to
			// the default resource string.
			AliasCalificaciones aliasCalificaciones = aliasCalificacionesController.getAliasPorAlumno(hijoSeleccionado.Id);
			List<Periodo> Periodos = _mc.getPeriodos(hijoSeleccionado.NivelNumero);
			periodoSeleccionado = Periodos.Find(x => x.Numero == periodoSel);
			// The config is chosen by the student's level number.
			configCalificacion = calificacionesDataLayer.GetConfig(hijoSeleccionado.NivelNumero);

			calificacionesDataLayer = new CalificacionesController();
			vs = new ZalvoTra.AL.VariablesSesionController();
			profesoresDataLayer = new ProfesoresController();

			// Each group statistic needs a non-null value, its own flag equal to 1 and the shared
			// publish flag equal to 1. For example, GMin "7.5" with ResgeneralesAsigMinimo 1 but
			// ResgeneralesAsigPublicar 0 keeps the minimum row hidden.
			if (calificacionRow.GMin != null && configCalificacion.ResgeneralesAsigMinimo == 1 && configCalificacion.ResgeneralesAsigPublicar==1)
			{
				txtgmin.Text = calificacionRow.GMin;
				gminLayout.Visibility = ViewStates.Visible;
				
			}
			else
			{
				gminLayout.Visibility = ViewStates.Gone;
			}
			if (calificacionRow.GProm != null && configCalificacion.ResgeneralesAsigMedia == 1 && configCalificacion.ResgeneralesAsigPublicar == 1)
			{
				txtgprom.Text = calificacionRow.GProm;
				gpromLayout.Visibility = ViewStates.Visible;

			}
			else
			{
				gpromLayout.Visibility = ViewStates.Gone;
			}
			if (calificacionRow.GMax != null && configCalificacion.ResgeneralesAsigMaxima == 1 && configCalificacion.ResgeneralesAsigPublicar == 1)
			{
				txtgmax.Text = calificacionRow.GMax;
				gmaxLayout.Visibility = ViewStates.Visible;

			}
			else
			{
				gmaxLayout.Visibility = ViewStates.Gone;
			}
			// Each column row needs a non-null value and its column flag equal to 1. Otherwise the
			// row is set to Gone, so it takes no space in the dialog.
			if (calificacionRow.Cp != null && configCalificacion.ColumnasCp == 1)
			{
				txtcp.Text = calificacionRow.Cp;
				cplbl.Text = aliasCalificaciones.cp==null? Resources.GetString(Resource.String.label_column_cp):aliasCalificaciones.cp;
				cpLayout.Visibility = ViewStates.Visible;

			}
			else
			{
				cpLayout.Visibility = ViewStates.Gone;
			}
			// Unlike the other columns, effort visibility depends on the row's own
			// DesplegarEsfuerzo flag, not on the level config.
			if (calificacionRow.Esfuerzo != null && calificacionRow.DesplegarEsfuerzo == 1)
			{
				txtesf.Text = calificacionRow.Esfuerzo;
				esflbl.Text = aliasCalificaciones.esfuerzo == null ? Resources.GetString(Resource.String.label_column_esfuerzo) : aliasCalificaciones.esfuerzo;
				esfLayout.Visibility = ViewStates.Visible;

			}
			else
			{
				esfLayout.Visibility = ViewStates.Gone;
			}
			if (calificacionRow.Pa != null && configCalificacion.ColumnasPa == 1)
			{
				txtpa.Text = calificacionRow.Pa;
				// When the student has no pa alias, the caption falls back to the average label
				// string.
				palbl.Text = aliasCalificaciones.pa == null ? Resources.GetString(Resource.String.label_column_promedio) : aliasCalificaciones.pa;
				pafLayout.Visibility = ViewStates.Visible;

			}
			else
			{
				pafLayout.Visibility = ViewStates.Gone;
			}

			if (calificacionRow.Ex != null && configCalificacion.ColumnasEx == 1)
			{
				txtex.Text = calificacionRow.Ex;
				exlbl.Text = aliasCalificaciones.ex == null ? Resources.GetString(Resource.String.label_column_examen) : aliasCalificaciones.ex;
				exfLayout.Visibility = ViewStates.Visible;

			}
			else
			{
				exfLayout.Visibility = ViewStates.Gone;
			}
			if (calificacionRow.Exx != null && configCalificacion.ColumnasExx == 1)
			{
				txtexx.Text = calificacionRow.Exx;
				exxlbl.Text = aliasCalificaciones.exx == null ? Resources.GetString(Resource.String.label_column_examen_extraordinario) : aliasCalificaciones.exx;
				exxfLayout.Visibility = ViewStates.Visible;

			}
			else
			{
				exxfLayout.Visibility = ViewStates.Gone;
			}

		}
	}


	}
