// Llamadas AJAX de las páginas del Portal de Empleo
function peticion(metodo, url, datos, hecho) {
    var x = new XMLHttpRequest();
    x.open(metodo, url);
    if (datos) x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    x.onload = function () { if (hecho) hecho(x.responseText); };
    x.send(datos || null);
}
// Carga en el elemento idDestino el HTML que devuelve url (POST si se dan datos)
function cargar(url, idDestino, datos) {
    peticion(datos ? 'POST' : 'GET', url, datos, function (html) { document.getElementById(idDestino).innerHTML = html; });
}
// Envía un formulario por POST y pasa la respuesta a hecho
function enviar(formulario, url, hecho) {
    peticion('POST', url, new URLSearchParams(new FormData(formulario)).toString(), hecho);
}
// Rellena una lista desplegable con el JSON [{Id, Nombre}] de url
function llenarLista(url, lista, seleccionado) {
    peticion('GET', url, null, function (json) {
        lista.length = 1;
        JSON.parse(json).forEach(function (e) { lista.add(new Option(e.Nombre, e.Id, false, e.Id == seleccionado)); });
        if (lista.onchange && seleccionado) lista.onchange();
    });
}
document.addEventListener('DOMContentLoaded', function () {
    document.querySelectorAll('select[data-lista]').forEach(function (lista) {
        llenarLista(lista.getAttribute('data-lista'), lista, lista.getAttribute('data-valor'));
    });
});
