using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

namespace RenreTo.GUI
{
	/// <summary>
	/// Annotation for field binding.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class Field : Attribute
	{
		/// <summary>
		/// A path as accepted by Container.Get, relative to the root container that BindUi returns.
		/// </summary>
		private string path;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="path">Widget path.</param>
		public Field(string path) 
		{ 
			this.path = path; 
		}
		
		/// <summary>
		/// Returns widget path.
		/// </summary>
		public string GetPath()
		{
			return path;
		}
	}

	/// <summary>
	/// GUI builder
	/// </summary>
	public class GUIBinder
	{
		// Autonumerado de ids de los widgets que no tienen id
		private static long nextWidgetId = 0;
		
		/// <summary>
		/// Generates a GUI from json file defined by path.
		/// </summary>
		/// <param name="path">The path to Json GUI file.</param>
		public static Container BindUi(object owner, string path)
		{
			// path is a Resources path without extension. A missing file logs a warning and
			// returns null.
			TextAsset file = Resources.Load(path, typeof(TextAsset)) as TextAsset;
			if (file == null) {
				Debug.LogWarning("GUI file: " + path + " not found");
				return null;
			}

			Container mainContainer = null;
			// Parse and binding errors are logged, not rethrown. If ParseData succeeded but
			// binding failed, the partly bound container is still returned.
			try
			{
				object data = JsonReader.Deserialize(file.text);
				// Runs before BindFieldAttributes, so a [Field] attribute wins over a JSON "Field"
				// key for the same field.
				mainContainer = ParseData(owner, data);
				// Busco los campos de la clase para aplicarles las etiquetas
				BindFieldAttributes(owner, mainContainer);
			} catch (Exception e) {
				Debug.LogError("Error parsing Json file: " + path);
				Debug.LogError(e.Message + " " + (e.InnerException==null ? string.Empty : e.InnerException.Message));
			}
			
			// Se aplican los layouts al final
			if (mainContainer != null) {
				// Each widget had its layout locked while its attributes were set, so the whole
				// tree is laid out once here.
				mainContainer.Invalidate();
			}

			return mainContainer;
		}
		
		public static void BindFieldAttributes(object owner, Container container)
		{
			// Searches only non-public instance fields. Public fields and private fields of base
			// classes are not bound.
			Type type = owner.GetType();
			
			// Busco los campos de la clase para aplicarles las etiquetas
			FieldInfo[] fields = type.GetFields(
				BindingFlags.Instance|BindingFlags.NonPublic);
			foreach (FieldInfo field in fields) {
				object[] atts = field.GetCustomAttributes(typeof(Field), false);
				foreach (object att in atts) {
					// A path that matches nothing sets the field to null. A widget of an
					// incompatible type makes SetValue throw, which BindUi catches and logs.
					field.SetValue(owner, container.Get(((Field) att).GetPath()));
				}
			}
		}
		
		/// <summary>
		/// Parses from a Json Object to a Widget.
		/// </summary>
		/// <returns>The widget.</returns>
		/// <param name="owner">Object that has declared the widget.</param>
		/// <param name="json">Json data.</param>
		private static Container ParseData(object owner, object json)
		{
			/*
			 * Lee el Json y verifica que la raiz es un array. Si no dispara excepcion.
			 */
			if (json is object[]) { 
				// El root es un array de widgets, se crea un group y se añaden estos widgets
				List<Widget> widgets = ParseArray(owner, null, json);
				// An array root is wrapped in a Group named MainContainer, anchored on all four
				// sides. Its children are added with layout locked and laid out once.
				Group container = new Group("MainContainer");
				container.SetAnchors(new Widget.Anchors(true, true, true, true));
				// Bloqueo el recalculo hasta que todas las modificaciones hayan finalizado
				container.SetInvalidationLocked(true);
				foreach (Widget widget in widgets) {
					container.Add(widget);
				}
				container.SetInvalidationLocked(false);
				container.Invalidate();
				return container;
			} else if (json is Dictionary<string, object>) { 
				// El root es un objeto
				Widget widget = ParseObject(owner, null, json);
				// A container root is returned as is; any other widget root is wrapped in a
				// MainContainer group.
				if (widget is Container) {
					return (Container) widget;
				}
				
				// El contenedor root es un solo widget que no es un contenedor
				// Hay que meterlo en uno y exportar ese
				Group container = new Group("MainContainer");
				// Especifico que cubra toda la pantalla
				container.SetAnchors(new Widget.Anchors(true, true, true, true));
				// Bloqueo el recalculo hasta que todas las modificaciones hayan finalizado
				container.SetInvalidationLocked(true);
				container.Add(widget);
				container.SetInvalidationLocked(false);
				container.Invalidate();
				return container;
			} 
			
			// Algo va mal, en la carga del fichero
			Debug.LogError("Invalid file format");
			// Caught in BindUi, which logs it and returns null.
			throw new Exception("Invalid file format: An array or object was expected!");
		}
		
		/// <summary>
		/// Parses a Json object to a widget.
		/// </summary>
		/// <returns>The object.</returns>
		/// <param name="owner">Object that has declared the widget.</param>
		/// <param name="json">Json data.</param>
		private static Widget ParseObject(object owner, Widget parent, object json)
		{
			/*
			 * Si el json no es un objeto de tipo diccionario sobre nombre 
			 * y tipo del atributo 
			 */			
			Dictionary<string, object> tree = json as Dictionary<string, object>;
			if (tree == null) {
				throw new Exception("Invalid file format: Json Object expected!");
			}

			/*
			 * Genera un identificador si el elemento no tiene el atributo Name y busca el atributo Type.
			 * Si este atributo no está definido, se producirá una excepción
			 */
			string name = tree.ContainsKey("Name") ? tree["Name"].ToString() : "Widget" + nextWidgetId++;
			// Unnamed widgets get Widget0, Widget1 and so on from a counter shared by every BindUi
			// call in the process. A Name key holding null makes ToString throw.
			if (!tree.ContainsKey("Type")) { 
				throw new Exception("Invalid file format: Mandatory attribute 'type' was not defined on widget: "+name + "!");
			}
			// Only the first letter is upper-cased, so "button" finds Button but "actionbutton"
			// does not find ActionButton.
			string type = tree["Type"].ToString();
			// Convierte en mayúsculas la inicial de tipo
			if (!string.IsNullOrEmpty(type)) {
				type = Char.ToUpper(type[0]) + type.Substring(1);
			}
			
			// Parsing
			try {
				/* Busco el tipo generando el nombre completo que tendría la clase
				 * la busco en los ensamblados existentes
				 */
				Type objType = FindType(type);
				// The type needs a constructor that takes the name string. An unknown type leaves
				// objType null, so CreateInstance throws, and the error is logged and rethrown
				// below.
				Widget widget = Activator.CreateInstance(objType, name) as Widget;
				if (widget == null) {
					throw new Exception("Invalid file format: The type: " + objType.Namespace + type + " does not inherit from Widget!");
				}

				// Especifica que el widget es recibido en estado de invalidez
				widget.SetInvalidationLocked(true);


				// Si tiene padre lo añade en ese momento. El resto de propiedades del widget hijo
				// son sobreescritas en cualquier caso por las del hijo
				if (parent!=null && parent is Container) {
					(parent as Container).Add(widget);
				}
				foreach(string attName in tree.Keys) {
					// A "field" key, in any case, binds this widget to the owner's non-public
					// field named by the value; failure only logs. An "items" key on a container
					// parses its children, which are added to it during parsing.
					if(attName.ToLower().Equals("field")) {
						// Asigna un atributo al elemento padre
						string fieldName = (string) tree[attName];
						FieldInfo fieldInfo = owner.GetType().GetField(
							fieldName, 
							BindingFlags.Instance | BindingFlags.NonPublic);
						if (fieldInfo != null) {
							try {
								fieldInfo.SetValue(owner, widget);
							} catch (Exception e) {
								Debug.LogWarning("Cannot bind field " + fieldName + ": " + e.Message);
							}
						} else {
							Debug.LogWarning("Field " + fieldName + " cannot be found");
						}
					} else if ( widget is Container && attName.ToLower().Equals("items")) { 
						// Widgets hijos de este widget se añaden como 
						Container container = (Container)widget;
						// si el json no es un vector no se añade hijos de este elemento
						ParseArray(owner, container, tree[attName]);
					} else { 
						// El resto de atributos se aplican recursivamente
						SetAttribute(owner, parent, widget, attName, tree[attName]);
					}
				}
				
				// Libera el contenedor para permitir el recalculo de su layout
				widget.SetInvalidationLocked(false);
				
				return widget;
			} catch (Exception e) { 
				Debug.LogError("Parsing widget: " + name + " of type: " + type);
				Debug.LogError(e.Message + " LINK: "+ e.HelpLink + (e.InnerException==null ? string.Empty : " INNER: " + e.InnerException.Message));
				if (e.InnerException != null) {
					Debug.LogError(e.InnerException.StackTrace);
				}
				Debug.LogError(e.StackTrace);
				// throw e restarts the stack trace at this line; the original trace survives only
				// in the log above. Each nesting level logs the same error again.
				throw e;
			}
		}
		
		/// <summary>
		/// Parses a Json array to a list of widgets.
		/// </summary>
		/// <returns>The array.</returns>
		/// <param name="owner">Object that has declared the widget.</param>
		/// <param name="json">Json data.</param>
		private static List<Widget> ParseArray(object owner, Widget parent, object json) {
			// Genera la lista de elementos que devolverá la función
			List<Widget> widgets = new List<Widget>();
			// Comprueba que anteriormente fue clasificado como Json
			if (json is object[])
			{
				// Recupero lo detectado como Json
				object[] array = json as object[];
				// Genera un widget por cada elemento del vector
				for (int j=0; j<array.Length; j++ ) {
					// Si encuentra un nuevo vector repite la función
					if (array[j] is object[]) {
						// Nested arrays are flattened into one list with the same parent.
						widgets.AddRange(ParseArray(owner, parent, array[j]));
					} else if (array[j] is object) { // Si es un Json lo parsea y añade
						Widget w = ParseObject(owner, parent, array[j]);	
						if (w != null) {
							widgets.Add(w);
						}
					}
				}
			}
			return widgets;
		}
		
		private static void SetAttribute(object owner, Widget parent, Widget widget, string attrName, object attrValue)
		{
			Type widgetType = widget.GetType();
			
			/*
			 * Busca la propiedad en el tipo del widget.
			 */
			try {
				// The property lookup comes first and is case-sensitive. Any failure falls through
				// to the Set method search.
				PropertyInfo property = widgetType.GetProperty(attrName);
				if (property != null) {
					SetProperty(owner, widget, parent, property, attrValue);
					return;
				}
			} catch (Exception ignored) {}

			/*
			 * Busca en el tipo del widget alguna función Set() comparando si se llama como la propiedad buscada
			 * con el primer carácter en mayúscula (Set*NombreAtributo
			 */
			try {
				// Attribute "text" becomes SetText. An empty attribute name throws in Substring
				// and is ignored here.
				string setMethod = "Set" + attrName.Substring(0, 1).ToUpper() + attrName.Substring(1);
				SetProperty(owner, widget, parent, widgetType, setMethod, attrValue);
				return;
			} catch (Exception ignored) {}
			
			// Se determina si se trata de un callback del GUI Framework
			
			// Busca la clase en todos los ensamblados cargados en el dominio
			Type callback = null;
			// Reached only when neither a property nor a setter took the value. Decides whether
			// the attribute names a handler type.
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly assembly in assemblies) {
				// Primero busca el nombre exacto del TIPO. Existe en JAVA 
				// pero en C# hay que especificar un namespace completo
				callback = assembly.GetType(attrName);
				if (callback != null) {
					break;
				}
				// Ahora busca añadiendo el namespace
				callback = assembly.GetType("RenreTo.GUI." + attrName);
				if (callback != null) {
					break;
				}
				// Ahora busca en los gestures
				callback = assembly.GetType("RenreTo.Gestures." + attrName);
				if (callback != null) {
					break;
				}
			}
			// Por último busca el evento On* del widget (el nombre sin "Handler")
			if (callback == null && attrName.EndsWith("Handler")) {
				// "ClickHandler" maps to the event OnClick; 7 is the length of "Handler".
				EventInfo widgetEvent = widgetType.GetEvent("On" + attrName.Substring(0, attrName.Length - 7));
				if (widgetEvent != null) {
					callback = widgetEvent.EventHandlerType;
				}
			}
			// Comprueba que exista, y que sea una interfaz de estas
			if (callback != null && callback.GetMethod("Invoke") != null) { 
				// Intenta bindear el método con una función del propietario
				BindEventHandler(owner, widget, attrName, attrValue);
				// An attribute that matches no property, setter or handler type is dropped without
				// a log.
				return;
			}
		}
		
		/// <summary>
		/// Sets a property of an object by invoking a method
		/// </summary>
		/// <param name="owner">Object that has declared the widget.</param>
		/// <param name="obj">Object to modify.</param>
		/// <param name="objType">Expected object type to find method.</param>
		/// <param name="setterName">Method name that is used as property setter.</param>
		/// <param name="data">Attribute value to set.</param>
		private static void SetProperty(object owner, object obj, Widget parent, Type objType, string setterName, object propertyValue)
		{
			try {
				// An overloaded setter makes GetMethod throw AmbiguousMatchException, and a
				// missing one fails in the call; both lead to the overload search below.
				MethodInfo method = objType.GetMethod(setterName);
				SetProperty(owner, obj, parent, method, propertyValue);
			}
			catch (Exception ignored) {
				// Busca alguna posibile solución con la misma firma y con parámetros convertibles
				MethodInfo[] methods = objType.GetMethods();
				foreach (MethodInfo setter in methods) {
					// Only one-parameter overloads are tried, in reflection order; the first that
					// accepts the value wins.
					if (setter.Name.Equals(setterName) && setter.GetParameters().Length == 1) {
						// El método a mirar es un posible setter sin convertir
						ParameterInfo parameter = setter.GetParameters()[0];
						// For SetWidth and SetHeight, overloads that accept a float are skipped,
						// so a Measure or string overload parses the units.
						Type type = parameter.ParameterType;
						// Verifica que la propiedad del objeto no sea float cuando se busca SetWidth o SetHeight
						// en lugar de las posibles propiedades del tipo Width o Height
						if ((setterName.Equals("SetWidth")
							|| setterName.Equals("SetHeight"))
							&& type.IsAssignableFrom(typeof(float)))
						{
							continue;
						}
						try {
							SetProperty(owner, obj, parent, setter, propertyValue);
							return;
						} catch (Exception ignoredOne) { }
					}
				}
			}
			// Si no lo ha encontrado genera una excepción
			throw new Exception("Cannot find a valid setter method or property");
		}
		
		/// <summary>
		/// Sets a property of an object by invoking a method if the found PropertyInfo does not exist the method looks for the Setter.
		/// </summary>
		/// <param name="owner">Object that has declared the widget.</param>
		/// <param name="obj">Object to modify.</param>
		/// <param name="parent">Parent, sometimes used to define an offset that depends on the parent size.</param>
		/// <param name="property">Property to find.</param>
		/// <param name="data">Attribute value to set.</param>
		private static void SetProperty(object owner, object obj, Widget parent, PropertyInfo property, object propertyValue)
		{
			Type myType = property.PropertyType;
			// Scalar values are expected as JSON strings, since every scalar branch casts the
			// value to string.
			if (myType.IsEnum) {
				// El tipo de objeto es un enum
				object enumValue = Enum.Parse(myType, (string) propertyValue);
				property.SetValue(obj, enumValue, null);
			} else if (myType.IsAssignableFrom(typeof(System.String))) {
				// Si al tipo de este objeto se puede asignar una instancia del tipo del dato (int, string, float, etc)
				property.SetValue(obj, (string) propertyValue, null);
			} else if (myType.IsAssignableFrom(typeof(System.Char))) {
				// Takes the first character; an empty string throws.
				property.SetValue(obj, ((string) propertyValue)[0], null);
			}else if (myType.IsAssignableFrom(typeof(System.Boolean))) {
				// Only "true", in any case, gives true; every other string gives false.
				property.SetValue(obj, ((string) propertyValue).ToLower().Equals("true"), null);
			} else if (myType.IsPrimitive) {
				// Numbers are parsed as a Measure so units work. Without NotScalable the value is
				// evaluated against a reference of 1 on the vertical factor; with it, the raw
				// number is used.
				NotScalable[] notScalableAttributes = (NotScalable[]) property.GetCustomAttributes(typeof(NotScalable), true);
				if (notScalableAttributes.Length<=0) {
					// Si se trata de un valor numérico especial extendido
					property.SetValue(
						obj,
						Convert.ChangeType(
							Widget.Measure.Parse((string) propertyValue).Evaluate(1, Widget.Measure.MeasureFactor.Vertical),
							myType),
						null);
				} else {
					// El dato no será escalable a la resolución del dispositivo
					property.SetValue(
						obj,
						Convert.ChangeType(
							Widget.Measure.Parse((string) propertyValue).Value,
							myType),
						null);
				}
			} else if (myType.IsAssignableFrom(typeof(Vector2))) {
				// Si es un vector
				property.SetValue(obj, ParseVector(parent, propertyValue), null);
			} else if (myType.IsAssignableFrom(typeof(Rect))) {
				// Si es un Rect
				property.SetValue(obj, ParseRect(parent, propertyValue), null);
			} else if (myType.IsAssignableFrom(typeof(Color))) {
				// Si es un Color
				property.SetValue(obj, ParseColor((string) propertyValue), null);
			} else if (myType.IsAssignableFrom(typeof(GUIStyle))) {
				// Si es un estilo
				property.SetValue(obj, ParseStyle((string) propertyValue), null);
			} else if (myType.IsAssignableFrom(typeof(Texture))) {
				// Si es una imagen
				property.SetValue(obj, Resources.Load((string) propertyValue, typeof(Texture)), null);
			} else if (myType.IsAssignableFrom(typeof(Widget))) {
				// Loads a separate GUI file through BindUi with the same owner, so [Field] fields
				// are bound against that sub-tree first and bound again by the outer call.
				property.SetValue(obj, BindUi(owner, (string) propertyValue), null);
			} else if (myType.IsAssignableFrom(typeof(Widget.Anchors))) {
				property.SetValue(obj, ParseAnchors(propertyValue), null);
			} else if (myType.IsAssignableFrom(typeof(Widget.Offsets))) {
				// Si es un objeto no serializable, más bien un puntero a un widget u otro objeto
				property.SetValue(obj, ParseOffsets(parent, propertyValue), null);
			} else if (myType.IsArray) {
				// Los arrays se ignoran
			} else {
				throw new System.Exception("Cannot set the property: " + property.Name + " with object of type: " + (propertyValue==null ? "null" : propertyValue.GetType().ToString()));
			}
		}
		
		
		/// <summary>
		/// Invoke a method passing to it the parameter and the value.
		/// </summary>
		/// <param name="owner">Object that has declared the widget.</param>
		/// <param name="obj">Object to modify.</param>
		/// <param name="setterMethod">Setter method.</param>
		/// <param name="data">Attribute value to set.</param>
		private static void SetProperty(object owner, object obj, Widget parent, MethodInfo setterMethod, object propertyValue)
		{
			// A setter without exactly one parameter is skipped without an error.
			if (setterMethod.GetParameters().Length!=1) { return; }
			
			// Obtiene el parámetro de la entrada
			ParameterInfo parameter = setterMethod.GetParameters()[0];
			Type myType = parameter.ParameterType;
			if (myType.IsEnum) {
				// El tipo de objeto es un enum
				object enumValue = Enum.Parse(myType, (string) propertyValue);
				setterMethod.Invoke(obj, new object[]{enumValue});
			} else if (myType.IsAssignableFrom(typeof(System.String))) {
				// Si al tipo de este objeto se puede asignar una instancia del tipo del dato (int, string, float, etc)
				setterMethod.Invoke(obj, new object[]{(string) propertyValue});
			} else if (myType.IsAssignableFrom(typeof(System.Char))) {
				setterMethod.Invoke(obj, new object[]{((string) propertyValue)[0]});
			}else if (myType.IsAssignableFrom(typeof(System.Boolean))) {
				setterMethod.Invoke(obj, new object[]{((string) propertyValue).ToLower().Equals("true")});
			} else if (myType.IsPrimitive) {
				// NotScalable is read from the parameter here. Unlike the property version, this
				// path trims the string before parsing.
				NotScalable[] notScalableAttributes = (NotScalable[]) parameter.GetCustomAttributes(typeof(NotScalable), true);
				if (notScalableAttributes.Length<=0) {
					// Si se trata de un valor numérico especial extendido
					setterMethod.Invoke(obj, new object[]{Convert.ChangeType(
						Widget.Measure.Parse(((string) propertyValue).Trim()).Evaluate(1, Widget.Measure.MeasureFactor.Vertical),
						myType)});
				} else {
					// El dato no será escalable a la resolución del dispositivo
					setterMethod.Invoke(obj, new object[]{Convert.ChangeType(
						Widget.Measure.Parse(((string) propertyValue).Trim()).Value,
						myType)});
				}
			} else if (myType.IsAssignableFrom(typeof(Vector2))) {
				// Si es un vector
				setterMethod.Invoke(obj, new object[]{ParseVector(parent, propertyValue)});
			} else if (myType.IsAssignableFrom(typeof(Rect))) {
				// Si es un Rect
				setterMethod.Invoke(obj, new object[]{ParseRect(parent, propertyValue)});
			} else if (myType.IsAssignableFrom(typeof(Color))) {
				// Si es un Color
				setterMethod.Invoke(obj, new object[]{ParseColor((string) propertyValue)});
			} else if (myType.IsAssignableFrom(typeof(GUIStyle))) {
				// Si es un estilo
				setterMethod.Invoke(obj, new object[]{ParseStyle(((string) propertyValue).Trim())});
			} else if (myType.IsAssignableFrom(typeof(Texture))) {
				// Si es una imagen
				setterMethod.Invoke(obj, new object[]{Resources.Load((string) propertyValue, typeof(Texture))} );
			} else if (myType.IsAssignableFrom(typeof(Widget))) {
				setterMethod.Invoke(obj, new object[]{BindUi(owner, (string) propertyValue)} );
			} else if (myType.IsAssignableFrom(typeof(Widget.Anchors))) {
				setterMethod.Invoke(obj, new object[]{ParseAnchors(propertyValue)} );
			} else if (myType.IsAssignableFrom(typeof(Widget.Offsets))) {
				// Si es un objeto no serializable, más bien un puntero a un widget u otro objeto
				setterMethod.Invoke(obj, new object[]{ParseOffsets(parent, propertyValue)} );
			} else if (myType.IsArray) {
				// Los arrays se ignoran
			} else {
				throw new System.Exception("Cannot use de setter: " + setterMethod + " with object of type: " + (propertyValue==null ? "null" : propertyValue.GetType().ToString()));
			}
		}

		/// <summary>
		/// Parses the widget handler atribute and binds its content to a function in owner.
		/// </summary>
		/// <param name="owner">Object that has declared the widget.</param>
		/// <param name="w">Widget.</param>
		/// <param name="atribute">Attribute which contains the callback name.</param>
		private static void BindEventHandler(object owner, Widget w, string handlerAttr, object data)
		{
			// Trata del manejador de eventos para los widgets
			try {
				// Convierte el atributo de inicio a variable del evento
				string eventName = handlerAttr.Substring(0, handlerAttr.IndexOf("Handler"));
				// Nombre del metodo que maneja el evento
				string handlerName = (string) data;
				// Obtiene el evento del widget
				EventInfo widgetEvent = w.GetType().GetEvent("On" + eventName);
				// Busca la clase en todos los ensamblados cargados en el dominio
				Type callback = null;
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				foreach (Assembly assembly in assemblies) {
					// Primero busca el nombre exacto del TIPO. Existe en JAVA 
					// pero en C# hay que especificar un namespace completo
					callback = assembly.GetType(handlerAttr);
					if (callback != null) {
						break;
					}
					// Ahora busca añadiendo el namespace
					callback = assembly.GetType("RenreTo.GUI." + handlerAttr);
					if (callback != null) {
						break;
					}
					// Ahora busca en los gestures
					callback = assembly.GetType("RenreTo.Gestures." + handlerAttr);
					if (callback != null) {
						break;
					}
				}
				// Busca el método con el que compatibilice Handler
				MethodInfo methodHandler = owner.GetType().GetMethod(handlerName, BindingFlags.Instance|BindingFlags.NonPublic);
				// Binding al método
				Delegate eventDelegate = Delegate.CreateDelegate(widgetEvent.EventHandlerType, owner, methodHandler);
				// Obtenemos método
				MethodInfo addMethod = widgetEvent.GetAddMethod();
				// Preparamos para invocar a la función addXXXX(), y así añadir el delegado al evento
				object[] arguments = new object[] { eventDelegate };
				// Invocamos la función
				addMethod.Invoke(w, arguments);
			} catch (Exception e) {
				// A handler that is missing, public, static or of the wrong signature ends up here
				// and only logs a warning. The handler must be a non-public instance method of the
				// owner's type.
				Debug.LogWarning("Cannot install " + data.ToString() + " on <" + handlerAttr + "> for Widget: " + w.GetName() + ": " + e.Message);
			}
		}
		
		/// <summary>
		/// Parses Json to Vector2.
		/// </summary>
		/// <returns>The vector.</returns>
		/// <param name="data">Json to parse.</param>
		private static Vector2 ParseVector(Widget parent, object data) {
			Dictionary<string, object> tree = data as Dictionary<string, object>;
			if (tree == null || (!tree.ContainsKey("x") && !tree.ContainsKey("y"))) {
				throw new ArgumentException("Invalid argument. Cannot parse as a Vector2");
			}
			// Each coordinate is a Measure string evaluated against the parent's size in pixels,
			// or against the screen size at the root.
			float x = Widget.Measure.Parse((string) tree["x"]).Evaluate(
				(parent==null ? GUIManager.GetScreenWidth() : parent.GetWidthInPixels()),
				Widget.Measure.MeasureFactor.Horizontal);
			float y = Widget.Measure.Parse((string) tree["y"]).Evaluate(
				(parent==null ? GUIManager.GetScreenHeight() : parent.GetHeightInPixels()),
				Widget.Measure.MeasureFactor.Vertical);
			return new Vector2(x, y); 
		}
		
		/// <summary>
		/// Parses Json to Rect.
		/// </summary>
		/// <returns>The rect.</returns>
		/// <param name="data">Json to parse.</param>
		private static Rect ParseRect(Widget parent, object data) {
			Dictionary<string, object> tree = data as Dictionary<string, object>;
			if (tree == null || (!tree.ContainsKey("x") && !tree.ContainsKey("y") && !tree.ContainsKey("w") && !tree.ContainsKey("h"))) {
				throw new ArgumentException("Invalid argument. Cannot parse as a Rect");
			}
			float x = Widget.Measure.Parse((string) tree["x"]).Evaluate(
				(parent==null ? GUIManager.GetScreenWidth() : parent.GetWidthInPixels()),
				Widget.Measure.MeasureFactor.Horizontal);
			float y = Widget.Measure.Parse((string) tree["y"]).Evaluate(
				(parent==null ? GUIManager.GetScreenHeight() : parent.GetHeightInPixels()),
				Widget.Measure.MeasureFactor.Vertical);
			// w is measured against the width and h against the height, the same as x and y.
			float w = Widget.Measure.Parse((string) tree["w"]).Evaluate(
				(parent==null ? GUIManager.GetScreenWidth() : parent.GetWidthInPixels()),
				Widget.Measure.MeasureFactor.Horizontal);
			float h = Widget.Measure.Parse((string) tree["h"]).Evaluate(
				(parent==null ? GUIManager.GetScreenHeight() : parent.GetHeightInPixels()),
				Widget.Measure.MeasureFactor.Vertical);
			return new Rect(x, y, w, h); 
		}
		
		/// <summary>
		/// Parses the color string to a Color.
		/// </summary>
		/// <param name="colorStr">Color in string format: "RGBA(255, 255, 255, 255)".</param>
		public static Color ParseColor(string colorStr)
		{
			// For example, "RGBA(255, 128, 0, 255)" gives (1, 0.502, 0, 1). Components are divided
			// by 255 without clamping, so 510 yields 2.
			if (colorStr!=null && Regex.Match(colorStr.Trim(), @"(rgba|RGBA)\(\s*\d+\s*,\s*\d+\s*,\s*\d+\s*,\s*\d+\s*\)").Success) {
				// El color tiene el formato correcto
				int start = colorStr.IndexOf("(") + 1;
				int end = colorStr.LastIndexOf(")");
				colorStr = colorStr.Substring(start, end-start);
				string[] componentStr = colorStr.Split(new char[]{','});
				float r = float.Parse(componentStr[0].Trim())/255;
				float g = float.Parse(componentStr[1].Trim())/255;
				float b = float.Parse(componentStr[2].Trim())/255;
				float a = float.Parse(componentStr[3].Trim())/255;
				return new Color(r,g,b,a);
			}
			throw new ArgumentException("Invalid argument. Cannot parse as a Color");
		}
		
		/// <summary>
		/// Parses the style path to a Style.
		/// </summary>
		/// <param name="stylePath">Style in string format: "ControlSkin:Button".</param>
		public static GUIStyle ParseStyle(string stylePath)
		{
			if (stylePath!=null && Regex.Match(stylePath.Trim(), @"\w+(\\\w+)*\s*:\s*([a-z]|[A-Z])+([a-z]|[A-Z]|[0-9])*").Success) {
				// El estilo esta en el formato correcto
				string[] path = stylePath.Split(new char[]{':'});
				GUISkin skin = (GUISkin) Resources.Load(path[0].Trim(), typeof(GUISkin));
				// A missing skin gives GUIStyle.none instead of an exception. The named style is
				// copied, so the scaling below leaves the skin unchanged.
				if (skin == null) {
					Debug.LogWarning("Skin " + path[0].Trim() + " cannot be found");
					return GUIStyle.none;
				}
				// Obtiene el estilo para trabajar en él
				GUIStyle myStyle = new GUIStyle(skin.GetStyle(path[1].Trim()));
				
				// Ajusta el estilo a la dimensión cuando la resolución es diferente a la que se desarrolla el dispositivo
				if (GUIManager.RelativeHeight>0) { // Se ignora si la resolución de diseño no está inicializada
					// Se ajusta la anchura y altura
					myStyle.fontSize = Mathf.RoundToInt(myStyle.fontSize * GUIManager.GetScreenHeight() / GUIManager.RelativeHeight);
					// Padding is int arithmetic and truncates. Padding 10, screen 1080 and design
					// 720 give 15, while padding 7 gives 10 rather than 10.5.
					myStyle.padding.top = (myStyle.padding.top * GUIManager.GetScreenHeight() / GUIManager.RelativeHeight);
					myStyle.padding.bottom = (myStyle.padding.bottom * GUIManager.GetScreenHeight() / GUIManager.RelativeHeight);
				}
				if (GUIManager.RelativeWidth>0) { // Se ignora si la resolución de diseño no está inicializada
					myStyle.padding.left = (myStyle.padding.left * GUIManager.GetScreenWidth() / GUIManager.RelativeWidth);
					myStyle.padding.right = (myStyle.padding.right * GUIManager.GetScreenWidth() / GUIManager.RelativeWidth);
				}
				
				// Retorno el estilo creado
				return myStyle;
			}
			
			// Si llega aquí significa que aún no ha retornado
			// Comprueba si es el estilo none (equivale a null u undefined)
			if (!string.IsNullOrEmpty(stylePath) && ("#NONE".Equals(stylePath.ToUpper()))) {
				return GUIStyle.none;
			}
			
			// Si llega a esta línea, fue otro tipo de error
			Debug.LogWarning("Invalid style path: " + stylePath);
			throw new ArgumentException("Invalid argument. Cannot parse as a Style");
		}

		/// <summary>
		/// Parses the anchors.
		/// </summary>
		/// <returns>The anchors.</returns>
		/// <param name="data">Data encoded in the json file.</param>
		private static Widget.Anchors ParseAnchors(object data) {
			Dictionary<string, object> tree = data as Dictionary<string, object>;
			if (tree == null) {
				throw new ArgumentException("Invalid argument. Cannot parse as Anchors");
			}

			// Keys that are not given keep the defaults of new Anchors().
			Widget.Anchors anchors = new Widget.Anchors();
			if (tree.ContainsKey("top")) {
				anchors.Top = ((string) tree["top"]).ToLower().Equals("true");
			}
			if (tree.ContainsKey("left")) {
				anchors.Left = ((string) tree["left"]).ToLower().Equals("true");
			}
			if (tree.ContainsKey("bottom")) {
				anchors.Bottom = ((string) tree["bottom"]).ToLower().Equals("true");
			}
			if (tree.ContainsKey("right")) {
				anchors.Right = ((string) tree["right"]).ToLower().Equals("true");
			}
			return anchors;
		}

		/// <summary>
		/// Parses the offsets.
		/// </summary>
		/// <returns>The offsets.</returns>
		/// <param name="parent">Parent widget (if parent is null, default screen resolution is used).</param>
		/// <param name="data">The source data encoded in json file.</param>
		private static Widget.Offsets ParseOffsets(Widget parent, object data) {
			Dictionary<string, object> tree = data as Dictionary<string, object>;
			if (tree == null) {
				throw new ArgumentException("Invalid argument. Cannot parse as Anchors");
			}

			// Missing sides keep the defaults of new Offsets(). Values stay unevaluated Measures,
			// unlike in ParseVector and ParseRect.
			Widget.Offsets offsets = new Widget.Offsets();
			if (tree.ContainsKey("top")) {
				offsets.Top = Widget.Measure.Parse((string) tree["top"]);
			}
			if (tree.ContainsKey("left")) {
				offsets.Left = Widget.Measure.Parse((string) tree["left"]);
			}
			if (tree.ContainsKey("bottom")) {
				offsets.Bottom = Widget.Measure.Parse((string) tree["bottom"]);
			}
			if (tree.ContainsKey("right")) {
				offsets.Right = Widget.Measure.Parse((string) tree["right"]);
			}
			return offsets;
		}
		
		/// <summary>
		/// Finds the type, looking for (the namespaces available in each assembly):
		/// 1. Its complete name (namespace.classname).
		/// 2. If not found looks for it's name with the namespace: RenreTo.GUI.
		/// </summary>
		/// <returns>The type.</returns>
		/// <param name="typeName">Type name.</param>
		private static Type FindType(string typeName)
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly assembly in assemblies) {
				// Each assembly is tried in load order and the first hit wins. A null result makes
				// Activator.CreateInstance throw in ParseObject.
				Type type = assembly.GetType(typeName);
				if (type != null) {
					return type;
				}
				type = assembly.GetType("RenreTo.GUI." + typeName);
				if (type != null) {
					return type;
				}
			}
			return null;
		}
	}
}
