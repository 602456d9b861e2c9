/*
 * Downloads the grade-column labels (aliases) for one school level from the web service, stores
 * them locally and reads them back per student. AliasCalificaciones is both the SQLite row and the
 * parser of the reply's JSON object. AliasCalificacionesController first checks the EFFM flag and
 * connectivity, then builds the request from the logged-in user and passes the reply's "contenido"
 * object through ManejadorDeErrores. Only when that reports success does it save the row and stamp
 * the section's last update. The row's Id is the student id, which getAliasPorAlumno later uses as
 * the lookup key.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using ZalvoTra.DAL;
using ZalvoTra.AL;
using ZalvoTra.NL;
using Autofac;
using Plugin.Connectivity;


namespace ZalvoTra
{
	public class AliasCalificaciones
	{
		//Alias de las calificaciones para el nivel consultado al WS:
			//pa = Promedio (sPromedioAcumulado)
			//nf = Nota final
			//no = Notas Oficiales
			//ex = Examenes
			//exx = Examenes Extraordinarios
			//esfuerzo = Esfuerzo
			//cp = Comportamiento (sComportamientoAcum)
			//pte = Promedio del Ciclo
			//bono = Bono

		[PrimaryKey]
		public int Id { get; set; }
		public int nivel { get; set; } //Nivel - para el colegio

		public string pa { get; set; } //Promedio
		public string nf { get; set; } //Nota final
		public string no { get; set; } //Notas oficiales
		public string ex { get; set; } //Examenes
		public string exx { get; set; } //Examenes Extraordinarios
		public string esfuerzo { get; set; } //Esfuerzo
		public string cp { get; set; } //Comportamiento
		public string pte { get; set; } //Promedio del ciclo
		public string bono { get; set; } //Bono - solo valido para numericos

		//Datos de la llamada del controlador
		public string created_at { get; set; }
		public string updated_at { get; set; }

		public const int ID_TODOS = -2;
		public const int ID_ERROR = -1;


		public AliasCalificaciones()
		{
		}

		/**
		 * El constructor para construir un alias
		 * */
		public AliasCalificaciones(JToken jsonAlias, int nivel, int id)
		{
			// Id comes from the caller, not the JSON; the controller passes the student id, so
			// rows are keyed per student rather than per level.
			try{Id = id;} catch(Exception e){}

			try{this.nivel = nivel;} catch(Exception e){}


			// A key absent from the JSON gives a null JToken, and the string cast turns that into
			// null, so missing aliases stay null without throwing.
			pa = (string)jsonAlias["pa"];
			nf = (string)jsonAlias["nf"];
			no = (string)jsonAlias["no"];
			ex = (string)jsonAlias["ex"];
			exx = (string)jsonAlias["exx"];

			esfuerzo = (string)jsonAlias["esfuerzo"];
			cp = (string)jsonAlias["cp"];
			pte = (string)jsonAlias["pte"];
			bono = (string)jsonAlias["bono"];

			created_at = (string)jsonAlias["created_at"];
			updated_at = (string)jsonAlias["updated_at"];


		}


	}


	public class AliasCalificacionesController : ControladorSeccionBase
	{

		public const int ID_SECCION = 4;
		public const string CODIGO = "calificaciones";

		private AliasCalificacionesDAO aliasCalificacionesDAO;

		private VariablesSesionController vs;

		private IUtils utils;

		private Usuario user;

        Connection2 conn = new Connection2();

		public AliasCalificacionesController()
		{
			IdSeccion = ID_SECCION;
			Codigo = CODIGO;

			vs = new VariablesSesionController();

			aliasCalificacionesDAO = new AliasCalificacionesDAO();

			// The session is captured once here, so an instance built before a login or a user
			// switch keeps the earlier Usuario.
			user = LoginController.Instance.getSession();


			using (var scope = AppContainer.Container.BeginLifetimeScope())
			{
				utils = scope.Resolve<IUtils>();
			}

		}


		// Same section as CalificacionesController, so it is shown under the same rule.
		public override bool mostrarSeccion(bool isEFFM)
		{
			return new CalificacionesController().mostrarSeccion(isEFFM);
		}

		public override void setPosicion(int posicion)
		{
			SeccionesController sc = new SeccionesController();
			sc.updatePosicion(ID_SECCION, posicion);		
		}

		/**
		 * Funcion de backend de la clase que verifica -> Usuario y Nivel
		 * */
		public ManejadorDeErrores.Accion getAliasCalificacionesController(int nivel, int idAlumno)
		{
			// Accion(16, true, "") is returned for EFFM, for a null reply, for a missing contenido
			// and when offline, so callers see one result for all four cases and no alias row is
			// written.
			if (utils.isEFFM())
			{
				ManejadorDeErrores.Accion impedirEFFM = new ManejadorDeErrores.Accion(16, true, "");
				return impedirEFFM; 

			}
			if (CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt (vs.HAS_INTERNET, 1);

				string codigoRol = user.Rol;

				int idIntranetColegioAlumno = user.IdIntranetColegio;

				int idPersona = user.GetIdPersona();

				Dictionary<string, string> parametros;

				parametros = new Dictionary<string, string>();
				// The request is keyed by the school's intranet id and the level, e.g.
				// idintranet=12, nivel=3; the token carries role, country and person id.
				parametros.Add("idintranet", idIntranetColegioAlumno.ToString());
				parametros.Add("nivel", nivel.ToString ());

				string paisCodigo = user.CodigoPais;

				JArray jsonToken = utils.getGenericToken(codigoRol, paisCodigo, idPersona.ToString ());

                JObject resultSet = conn.GetFromAPI(parametros, Connection2.getAliasCalificaciones_url, jsonToken);

                aliasCalificacionesDAO = new AliasCalificacionesDAO();

                if (resultSet == null)
                {
                    // ERROR
                    ManejadorDeErrores.Accion sinConexion = new ManejadorDeErrores.Accion(16, true, "");
                    return sinConexion;
                }
                
                // The cast gives null when contenido is absent; ProcesarEstado still receives it,
                // and the null check runs only after it reports success.
                JObject jobject = (JObject)resultSet.GetValue("contenido");


                ManejadorDeErrores.Accion procesar = ManejadorDeErrores.Instance.ProcesarEstado(jobject);


                if (procesar.Procesar) // BIEN
                {
					if (jobject == null){
                        // ERROR
                        ManejadorDeErrores.Accion sinConexion = new ManejadorDeErrores.Accion(16, true, "");
                        return sinConexion;

					}

					AliasCalificaciones aliasCalificaciones = new AliasCalificaciones(jobject, nivel, idAlumno);

					aliasCalificacionesDAO.insert(aliasCalificaciones);

					new SeccionesController().setLastUpdate(ID_SECCION, System.DateTime.Now.ToString(), 0);

				}

				// On a non-success status the Accion from ProcesarEstado is returned unchanged and
				// nothing is stored.
				return procesar;
			}
			else
			{
				vs.PutInt (vs.HAS_INTERNET, 0);
                ManejadorDeErrores.Accion sinConexion = new ManejadorDeErrores.Accion(16, true, "");
                return sinConexion;
			}

		}


        /// <summary>
        /// Reads only the local table, by the student id used as Id when the aliases were saved; no
        /// network call is made.
        /// </summary>
        public AliasCalificaciones getAliasPorAlumno(int idAlumno)
		{
			return (AliasCalificaciones)aliasCalificacionesDAO.getById(idAlumno);
		}
    }
}
