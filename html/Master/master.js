// New company (Reports/ExtGeneral in the wizards). window.external is MasterScriptingContext: the
// counterparty comes from getModelForApplication, an INN is looked up with makeRequestExternal('company'),
// the filled counterparty goes back with UpdateCurrentCounterparyPackage (an edited field with
// saveFieldAsPackageByPropExternal) and StartCreationProcess(inn) starts loading the company's data.
// ExtGeneral calls validateApplication and getApplicationContent. ES5 only: the host is Internet Explorer.
var ext = window.external;
// Names of the CounterpartyModel properties, which are also the ids of the inputs.
var FIELDS = ['Inn', 'Name', 'Ogrn', 'Okpo', 'Okved', 'Region', 'EmployeesCount', 'BalanceType'];

function byId(id) { return document.getElementById(id); }

function trim(s) { return String(s === null || s === undefined ? '' : s).replace(/^\s+|\s+$/g, ''); }

function status(text) {
    var box = byId('status');
    box.innerHTML = '';
    box.appendChild(document.createTextNode(text));
}

// 10 digits for a company, 12 for a person, with the check digits of the tax service.
function isValidInn(inn) {
    if (!/^(\d{10}|\d{12})$/.test(inn)) return false;
    function check(weights) {
        var sum = 0;
        for (var i = 0; i < weights.length; i++) sum += weights[i] * Number(inn.charAt(i));
        return sum % 11 % 10;
    }
    if (inn.length === 10) return check([2, 4, 10, 3, 5, 9, 4, 6, 8]) === Number(inn.charAt(9));
    return check([7, 2, 4, 10, 3, 5, 9, 4, 6, 8]) === Number(inn.charAt(10)) &&
        check([3, 7, 2, 4, 10, 3, 5, 9, 4, 6, 8]) === Number(inn.charAt(11));
}

function counterparty() {
    var cp = {};
    for (var i = 0; i < FIELDS.length; i++) cp[FIELDS[i]] = trim(byId(FIELDS[i]).value);
    return cp;
}

function fill(cp) {
    for (var i = 0; i < FIELDS.length; i++) {
        var v = cp[FIELDS[i]];
        if (v !== null && v !== undefined) byId(FIELDS[i]).value = v;
    }
}

// The "company" answer of the data service: { data: { items: [{ inn, ogrn, title, stitle, okved, region, ... }] } }.
function find() {
    var inn = trim(byId('Inn').value);
    byId('Inn').className = isValidInn(inn) ? '' : 'invalid';
    if (!isValidInn(inn)) {
        status('Неверный ИНН: нужно 10 или 12 цифр с верными контрольными разрядами.');
        return;
    }
    status('Поиск...');
    var items = [], company = null;
    try {
        var answer = JSON.parse(ext.makeRequestExternal('company', inn));
        items = (answer && answer.data && answer.data.items) || [];
    } catch (e) {
        items = []; // no answer (no network, no access): the user fills the fields by hand
    }
    for (var i = 0; i < items.length && !company; i++) if (items[i].inn === inn) company = items[i];
    if (!company) {
        status('Сведения о предприятии не найдены, заполните их вручную.');
        return;
    }
    var name = company.title || company.stitle || '';
    fill({ Inn: inn, Name: name, Ogrn: company.ogrn, Okved: company.okved, Region: company.region });
    ext.UpdateCurrentCounterparyPackage(JSON.stringify(counterparty()));
    var balances = ext.StartCreationProcess(inn);
    status('Найдено: ' + name + (company.liquidation_date ? ' (ликвидировано ' + company.liquidation_date + ')' : '') +
        (balances ? '. Найдена бухгалтерская отчетность.' : '.'));
}

// Called by ExtGeneral.IsValid; the answer goes back through setApplicationState. The employee count
// must be a whole number: the new-analysis wizard reads it with int.Parse.
function validateApplication() {
    var cp = counterparty(), innValid = isValidInn(cp.Inn), countValid = /^\d{1,9}$/.test(cp.EmployeesCount);
    byId('Inn').className = innValid ? '' : 'invalid';
    byId('Name').className = cp.Name ? '' : 'invalid';
    byId('EmployeesCount').className = countValid ? '' : 'invalid';
    ext.setApplicationState(innValid && cp.Name !== '' && countValid);
}

// Called by ExtGeneral.SaveAfterClose before it copies the counterparty into the new company.
function getApplicationContent() {
    ext.UpdateCurrentCounterparyPackage(JSON.stringify(counterparty()));
}

fill(JSON.parse(ext.getModelForApplication()));
byId('find').onclick = find;
byId('Inn').onkeydown = function (e) {
    if ((e || window.event).keyCode === 13) find();
};
for (var f = 0; f < FIELDS.length; f++) {
    byId(FIELDS[f]).onchange = function () {
        ext.saveFieldAsPackageByPropExternal(trim(this.value), this.id);
    };
}
