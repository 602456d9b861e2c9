using System;
using ZalvoTra.AL;
using ZalvoTra.NL;
using Newtonsoft.Json.Linq;
using ZalvoTra.DAL;
using Plugin.Connectivity;

namespace ZalvoTra
{
	/// <summary>
	/// Decides whether to ask the user to confirm email and phone, and reads those values from the
	/// local copy or, if there is none, from the family relation.
	/// </summary>
	public class ControladorDatosPersonales
	{
		private SeccionDao seccionDao;

		private Connection2 conn;
		private VariablesSesionController vs;
		private DatosPersonalesDao datosPersonalesDao;
		private DatosPersonalesBasicos datospersonalesbasicos;

		private RelFam _relFam;
		/// <summary>
		/// Loaded lazily on first read; if getRelFam returns null it is asked again on every later
		/// read.
		/// </summary>
		private RelFam relFam {
			get
			{
				if(_relFam == null)
				{
					_relFam = new MenuController().getRelFam();
				}
				return _relFam;
			}
			set
			{
				_relFam = value;
			}
		}

		//Tiempos de bloqueo de perfil de datos, por si se aumenta o disminuye
		private const long INTERVALO_SIN_ACTUALIZACION = 5 * 24 * 3600; //5 días en segundos
		private const long INTERVALO_CON_ACTUALIZACION = 180 * 24 * 3600; //180 días en segundos

		public ControladorDatosPersonales()
		{
			conn = new Connection2();
			vs = new VariablesSesionController();
			datosPersonalesDao = new DatosPersonalesDao();
		}

		/// <summary>Consume la API para entregar nuevos datos personales básicos</summary>
		/// <returns>Manejador de errores</returns>
		/// <param name="email">nuevo email a ser puesto en la API.</param>
		/// <param name="celular">nuevo celular a ser puesto en la API.</param>
		public ManejadorDeErrores.Accion PostDatosBasicos(string email, string celular)
		{
			if (CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt(vs.HAS_INTERNET, 1);

				Usuario u = LoginController.Instance.getSession();

				int tipo = u.Tipo;
				// Tipo 1 sends the family-relation id; every other type sends the student id.
				int id = (tipo == 1) ? u.IdRelFamiliar : u.IdAlumno;
				int idintranet = u.IdIntranetColegio;
				string rol = u.Rol;

				var oResponseData = new JObject
				{
					new JProperty("idpersona",id),
					new JProperty("tipo",tipo),
					new JProperty("idintranet",idintranet),
					new JProperty("rol",rol),
					new JProperty("email",email),
					new JProperty("celular",celular),
				};

				JObject joResponse = conn.PostToAPI(oResponseData, Connection2.actualizar_datos_personales_basico_url, true);
				if (joResponse == null)
					return new ManejadorDeErrores.Accion(16);

				JObject estado = (JObject)joResponse.GetValue("estado");

				ManejadorDeErrores.Instance.ProcesarEstado(estado);
				// The same action (16) is returned whether the post succeeded, failed or got no
				// answer, so callers go on to read whatever is stored locally.
				return new ManejadorDeErrores.Accion(16);

			}
			vs.PutInt(vs.HAS_INTERNET, 0);
			return new ManejadorDeErrores.Accion(16); //para que siga y use si hubiese guardado algo offline en SQLite, mirando si guardó algo
		}

		/// <summary>Indica si se le muestra la pantalla al usuario o no, de acuerdo a los datos de tiempos en la tabla PARAMETROS</summary>
		public bool mustShow()
		{
			// Server-provided values in session variables take precedence; the constants apply
			// only when none are stored.
			long tiempoConActualizacion = vs.GetLong("parametro_tiempo_con_actualizacion", INTERVALO_CON_ACTUALIZACION);
			long tiempoSinActualizacion = vs.GetLong("parametro_tiempo_sin_actualizacion", INTERVALO_SIN_ACTUALIZACION);

			DatosPersonalesBasicos datosBasicos = datosPersonalesDao.getDatosBasicos();

			// With no stored date, 1970-01-01 is used so the "without update" interval counts as
			// elapsed.
			DateTime ultimaActualizacion = DateTime.Parse(vs.GetString(vs.ULTIMO_DATO_ACTUALIZADO_USUARIO, new DateTime(1970, 1, 1).ToString()));

			if (datosBasicos != null)
			{
				DateTime? updatedAt = datosBasicos.updated_at;

				// A stored record with no update date never triggers the screen.
				if (updatedAt == null)
					return false;

				TimeSpan diff = DateTime.Now - ((DateTime)updatedAt).ToLocalTime();

				// Shown only if the data is older than the "with update" interval and the user was
				// last asked longer ago than the "without update" interval. With the defaults,
				// data 200 days old and a last prompt 6 days ago gives true.
				if (diff.TotalMilliseconds > tiempoConActualizacion * 1000)
                {
                    return (DateTime.Now - ultimaActualizacion).TotalMilliseconds > tiempoSinActualizacion * 1000;
                }

                return false;
			}
			else if (relFam != null)
			{
				return (DateTime.Now - ultimaActualizacion).TotalMilliseconds > tiempoSinActualizacion * 1000;
			}

			return false;
		}

		public string GetEmail()
		{
			DatosPersonalesBasicos datosBasicos = datosPersonalesDao.getDatosBasicos();

			if (datosBasicos == null)
			{
				if (relFam != null)
				{
					return relFam.Email;
				}
				return null;
			}

			return datosBasicos.email;
		}

		public String GetCelular()
		{
			DatosPersonalesBasicos datosBasicos = datosPersonalesDao.getDatosBasicos();

			// Queries the relation directly instead of through the cached relFam property.
			var rf = new MenuController().getRelFam();

			if (datosBasicos == null)
			{
				if (rf != null)
				{
					return rf.Celular;
				}
				return null;
			}

			return datosBasicos.celular;
		}

	    public DateTime? GetFechaActualizacion()
	    {
	        DatosPersonalesBasicos datosBasicos = datosPersonalesDao.getDatosBasicos();
		    return datosBasicos?.updated_at;
	    }
	}



}
