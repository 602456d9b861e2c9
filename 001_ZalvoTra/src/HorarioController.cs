/*
 * updateData pulls the session user's schedule from the API and rebuilds the stored class slots
 * and period definitions, and the other methods read them back. Each per-student read is gated on
 * the ConfigVisualizacionHorario for the student's level: only Publicar == 1 yields rows,
 * otherwise an empty list. The chosen student is kept in VariablesSesionController under
 * ID_ALUMNO, so GetAlumnoSeleccionado and the views share it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Autofac;
using ZalvoTra.AL;
using ZalvoTra.NL;

namespace ZalvoTra
{
	public class HorarioController : ControladorSeccionBase
	{
		public const int ID_SECCION = 12;
		public const string CODIGO = "horario";

		private HorarioDao horarioDao;
		private VariablesSesionController vs;
		private ExtracurricularesDao extDao;
		private IUtils utils;
		private Usuario user;
		/// <summary>
		/// Label keys for Monday to Saturday; index 5 (Saturday) has no extracurricular day code in
		/// reloadExtList.
		/// </summary>
		public readonly string[] DIAS = { "horario_lunes", "horario_martes", "horario_miercoles", "horario_jueves", "horario_viernes", "horario_sabado"};
		private Connection2 conn = new Connection2();

		public HorarioController ()

		{
			IdSeccion = ID_SECCION;
			Codigo = CODIGO;
			horarioDao = new HorarioDao ();
			extDao = new ExtracurricularesDao ();
			vs = new VariablesSesionController();

			// Read once here, so later session changes are not seen by this instance.
			user = LoginController.Instance.getSession();

			using (var scope = AppContainer.Container.BeginLifetimeScope())
			{
				utils = scope.Resolve<IUtils>();
			}
		}

		/// <summary>
		/// Returns Accion(16, true, "") without writing schedule data when a sync is not due
		/// (unless forced), when offline, or when the response or its contenido is null. Otherwise
		/// it returns the action ProcesarEstado derives from the response's estado.
		/// </summary>
		public ManejadorDeErrores.Accion updateData(bool forceSync)
		{
			if(!forceSync && !new SeccionesController().mustSync(ID_SECCION, 0))
			{
				return new ManejadorDeErrores.Accion(16, true, "");
			}
			if (!CrossConnectivity.Current.IsConnected) {
				vs.PutInt (vs.HAS_INTERNET, 0);
				return new ManejadorDeErrores.Accion (16, true, "");
			}
			vs.PutInt (vs.HAS_INTERNET, 1);

			String rol = user.Rol;
			int idIntranet = user.IdIntranetColegio;
			int tipo = user.Tipo;

			int idPersona;

			// Tipo 1 uses the family-relation id and any other type uses the student id; that id
			// goes into both the body and the token.
			if (tipo == 1)
			{
				idPersona = user.IdRelFamiliar;
			}
			else // alumno
			{
				idPersona = user.IdAlumno;
			}

			JObject id = new JObject();
			id["rol"] = rol;
			id["idintranet"] = idIntranet;
			id["tipo"] = tipo;
			id["idpersona"] = idPersona;

			String codigoPais = user.CodigoPais;

			var token = utils.getGenericToken (rol, codigoPais, idPersona.ToString ());

			var data = conn.PostToAPI(id, Connection2.horario_url, true, token);
			if(data == null)
			{
				return new ManejadorDeErrores.Accion(16, true, "");
			}

			var jsonEstado = (JObject) data.GetValue ("estado");
			var accion = ManejadorDeErrores.Instance.ProcesarEstado (jsonEstado);
			if(accion.Procesar)
			{
				JObject jsonContent = (JObject) data.GetValue ("contenido");
				if(jsonContent == null)
				{
					return new ManejadorDeErrores.Accion(16, true, "");
				}

				// Marked before parsing, so a response that fails inside the try below still
				// counts as the latest update.
				new SeccionesController().setLastUpdate(ID_SECCION, DateTime.Now.ToString(), 0);
				try{

					// If the key is absent this is null and the foreach throws, so the outer catch
					// also skips definitions, config and secciones.
					JArray horarios = (JArray) jsonContent.SelectToken("horarios");

					// Old rows are dropped only after a valid response arrives; a bad item is
					// skipped by its own catch while the rest still insert.
					horarioDao.DeleteAllHorarios ();
					foreach (JObject item in horarios) {
						try{
							var h = new HorarioAlumno(item);
							horarioDao.InsertHorario(h);
						} catch(Exception e)
						{

						}
					}

					JArray defHorarias = (JArray) jsonContent.SelectToken("definicioneshorarias");

					horarioDao.DeleteAllDH ();
					foreach (JObject item in defHorarias) {
						try
						{
							var h = new DefinicionHoraria(item);
							horarioDao.InsertDH(h);
						} catch(Exception e)
						{

						}
					}

					// Unlike the two tables above, config rows are inserted with no prior delete.
					var config = (JArray) jsonContent.SelectToken("config");

					foreach (JObject item in config) {
						var c = new ConfigVisualizacionHorario(item);
						horarioDao.InsertConfig(c);
					}

					var secciones = jsonContent.SelectToken ("secciones");
					if (secciones != null) {
						new SeccionesController ().update(secciones, false);
					}


				}catch(Exception e)
				{
				}

			}

			return accion;
		}

		public ConfigVisualizacionHorario getConfig(int nivel)
		{
			return horarioDao.GetConfig (nivel);
		}

		public List<ConfigVisualizacionHorario> getConfigs()
		{
			return horarioDao.GetConfigs ();
		}

		public HorarioAlumno getHorario(int horarioId)
		{
			return horarioDao.GetHorario (horarioId);
		}

		public List<HorarioAlumno> getHorarioAsignatura(int idAsignatura, int idAlumno, int idNivel)
		{
			return horarioDao.getHorarioAsignatura (idAsignatura, idAlumno, idNivel);
		}

		public DefinicionHoraria getDH(int nivel, int numHora)
		{
			return horarioDao.GetDH (nivel, numHora);
		}

		public override bool mostrarSeccion(bool isEFFM)
		{
			// Shown while any level publishes; with no stored configs the sum is 0 and the section
			// is hidden. isEFFM is not used.
			return getConfigs ().Sum (it => it.Publicar) > 0;
		}

		public override void setPosicion(int posicion)
		{
			var controller = new SeccionesController ();
			controller.updatePosicion (HorarioController.ID_SECCION, posicion);
		}

		public Alumno GetAlumnoSeleccionado(List<Alumno> alumnos)
		{
			int idAlumnoSeleccionado = vs.GetInt (vs.ID_ALUMNO, -1);

			Alumno alumnoSeleccionado;
			// -1 is the unset default; both -1 and -2 fall back to the first student, or to null
			// for an empty list.
			if (idAlumnoSeleccionado == -1 || idAlumnoSeleccionado == -2)
			{
				alumnoSeleccionado = alumnos.FirstOrDefault ();
			}
			else
			{
				alumnoSeleccionado = alumnos.Find (x => x.Id == idAlumnoSeleccionado);
			}

			// Throws if the selected student has no config for its level.
			if (alumnoSeleccionado == null || getConfig (alumnoSeleccionado.NivelNumero).Publicar == 0)
			{
				// Picks the first student in list order whose level publishes and stores that id.
				// For example, a stored 7 with no match scans alumnos[0], alumnos[1], and so on;
				// the method returns null if none publishes.
				for (int i = 0; i < alumnos.Count; i++)
				{
					alumnoSeleccionado = alumnos [i];
					if (getConfig (alumnoSeleccionado.NivelNumero).Publicar == 1)
					{
						vs.PutInt (vs.ID_ALUMNO, alumnoSeleccionado.Id);
						return alumnoSeleccionado;
					}
				}
			}
			else
			{
				return alumnoSeleccionado;			
			}

			return null;
		}

		public List<HorarioAlumno> reloadHorariosList(Alumno alumnoSeleccionado, int diaSeleccionado)
		{
			List<HorarioAlumno> horariosList = new List<HorarioAlumno>();
			if (getConfig (alumnoSeleccionado.NivelNumero).Publicar == 1)
			{
				// The day index is zero-based, so 0 queries day 1.
				horariosList.AddRange (horarioDao.GetHorarios (alumnoSeleccionado.Id, diaSeleccionado + 1));
			}
			return horariosList;
		}

		public List<DefinicionHoraria> reloadDFList(Alumno alumnoSeleccionado, int diaSeleccionado)
		{
			List<DefinicionHoraria> dfList = new List<DefinicionHoraria>();
			if (getConfig (alumnoSeleccionado.NivelNumero).Publicar == 1)
			{
				dfList.AddRange (horarioDao.GetDHs (alumnoSeleccionado.NivelNumero, diaSeleccionado + 1, alumnoSeleccionado.Id));
			}
			return dfList;
		}

		public List<ExtracurricularesActividad> reloadExtList(Alumno alumnoSeleccionado, int menuSelected)
		{
			List<ExtracurricularesActividad> extList = new List<ExtracurricularesActividad>();
			string dia;
			// Menu indexes 0 to 4 map to two-letter weekday codes; any other index, including 5
			// for Saturday, becomes "0".
			switch (menuSelected)
			{
			case 0: dia = "LU"; break;
			case 1: dia = "MA"; break;
			case 2: dia = "MI"; break;
			case 3: dia = "JU"; break;
			case 4: dia = "VI"; break;
			default: dia = "0"; break;
			}
			if (getConfig (alumnoSeleccionado.NivelNumero).Publicar == 1)
			{
				// Only activities with state "inscrita" for that day are included.
				extList.AddRange (extDao.getActividadesHorario (alumnoSeleccionado.Id, "inscrita", dia));
			}
			return extList;
		}

	}
}
