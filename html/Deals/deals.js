// Deals of the analysis (CmdPrintBankrupsy). window.external is BankrupsyWebFormController (IBankrupsy):
// GetContent gives the BankrupsyModel JSON (BankrupsyJsonFabric.TransformModel), every change is saved back
// with SaveReportToDb, and PDealsMainFrame calls SaveJsonToDataBase when it closes. ES5 only: the host is
// Internet Explorer.
var ext = window.external;
// Two names on the C# side hold look-alike letters: a Cyrillic С in AnalysisСounterparty(s), a Latin C
// at the start of CоставлениеЗаключения.
var ANALYSE_ONE = 'Analysis\u0421ounterparty', ANALYSE_ALL = 'Analysis\u0421ounterpartys';
var PLACE_AND_DATE = '\u0043оставлениеЗаключения';
// Unit holds the name of the FactorUnits member.
var UNITS = { RUR_1K: 'тыс. руб.', RUR: 'руб.' };
var RATIOS = [['КАБЛ', 'КАбЛ'], ['КТЛ', 'КТЛ'], ['ПОД', 'ПООДеА'], ['СПТО', 'СПпТО']];
var STYLE = 'body{font-family:"Times New Roman";font-size:12pt}h1{font-size:15pt}h2{font-size:13pt}' +
    'table{border-collapse:collapse;margin:6pt 0}td,th{border:1px solid #000;padding:2pt 4pt;font-size:10pt}' +
    '.num{text-align:right}.title{font-size:16pt;font-weight:bold;text-align:center}';
var model = JSON.parse(ext.GetContent());
var negatives = null;

function byId(id) { return document.getElementById(id); }

function esc(s) {
    return String(s === null || s === undefined ? '' : s).replace(/&/g, '&amp;').replace(/</g, '&lt;')
        .replace(/>/g, '&gt;').replace(/"/g, '&quot;');
}

function fmt(v) {
    if (v === null || v === undefined || isNaN(v)) return '';
    var parts = Math.abs(v).toFixed(2).split('.');
    return (v < 0 ? '-' : '') + parts[0].replace(/\B(?=(\d{3})+(?!\d))/g, ' ') + ',' + parts[1];
}

function amount(s) {
    var v = parseFloat(String(s || '').replace(/\s/g, '').replace(',', '.'));
    return isNaN(v) ? 0 : v;
}

function deals() { return model.Сделки || (model.Сделки = []); }

function save() { ext.SaveReportToDb(JSON.stringify(model)); }

// Called by PDealsMainFrame.Window_Closing.
function SaveJsonToDataBase() { save(); }

function status(text) { byId('status').innerHTML = esc(text); }

// The texts of the negative conclusions (the string values of GetNegativeConclusions), read once; a line
// of a counterparty's summary that starts like one of them is shown as negative.
function isNegative(line) {
    if (negatives === null) {
        negatives = [];
        var collect = function (v) {
            if (typeof v === 'string') {
                var head = v.split('{0}')[0];
                if (head) negatives.push(head);
            } else if (v && typeof v === 'object') {
                for (var k in v) if (v.hasOwnProperty(k)) collect(v[k]);
            }
        };
        collect(JSON.parse(ext.GetNegativeConclusions() || '{}'));
    }
    for (var i = 0; i < negatives.length; i++) if (line.indexOf(negatives[i]) >= 0) return true;
    return false;
}

function summaryLines(analysis) {
    var lines = String(analysis.АналитическоеРезюме || '').split(/\r?\n/), result = [];
    for (var i = 0; i < lines.length; i++) if (lines[i]) result.push(lines[i]);
    return result;
}

function analysisHtml(a) {
    if (!a) return '';
    var h = (a.Аффилированный ? '<div class="neg">Аффилированный</div>' : '') +
        (a.Недобросовестный ? '<div class="neg">Недобросовестный</div>' : '') +
        (a.ОКВЭД ? '<div class="small">ОКВЭД ' + esc(a.ОКВЭД) + ' ' + esc(a.РасшифровкаОКВЭД) + '</div>' : '');
    var lines = summaryLines(a);
    for (var i = 0; i < lines.length; i++) h += '<div' + (isNegative(lines[i]) ? ' class="neg"' : '') + '>' + esc(lines[i]) + '</div>';
    return h;
}

function render() {
    var debtor = model.Должник || {}, period = model.ПериодИсследования || {};
    byId('debtor').innerHTML = esc(debtor.Наименование) + ', ИНН ' + esc(debtor.ИНН) +
        '<br>Период исследования: ' + esc(period.Начало) + ' – ' + esc(period.Конец) +
        '<br>Задолженность: ' + fmt(model.Задолженность) + ' ' + esc(UNITS[model.Unit] || model.Unit);
    var list = deals(), rows = '';
    for (var i = 0; i < list.length; i++) {
        var deal = list[i], party = deal.Контрагент || {}, contract = deal.Договор || {}, docs = deal.ПрилагаемыеДокументы || [];
        var docHtml = '';
        for (var j = 0; j < docs.length; j++) {
            docHtml += '<div><a href="#" data-act="open-doc" data-i="' + i + '" data-j="' + j + '">' +
                esc(docs[j].ОписаниеДокумента || docs[j].ПутьДоДокумента) + '</a></div>';
        }
        rows += '<tr' + (deal.Подозрительная ? ' class="suspicious"' : '') + '><td>' + (i + 1) + '</td><td>' +
            esc(party.Наименование) + '<div class="small">ИНН ' + esc(party.Инн) + '</div></td><td>№ ' + esc(contract.Номер) +
            (contract.Дата ? ' от ' + esc(contract.Дата) : '') + '<div class="small">' + esc(contract.Предмет) + '</div></td><td>' +
            esc(contract.Сумма) + '</td><td><input type="checkbox" data-act="suspicious" data-i="' + i + '"' +
            (deal.Подозрительная ? ' checked' : '') + '></td><td><input data-act="comment" data-i="' + i + '" value="' +
            esc(deal.КраткийКоммент) + '"></td><td>' + docHtml + '<button data-act="add-doc" data-i="' + i + '">Добавить</button></td><td>' +
            analysisHtml(party.Анализ) + '<button data-act="check" data-i="' + i + '">Проверить</button></td></tr>';
    }
    // The whole table is rewritten: Internet Explorer 9 cannot set innerHTML on a tbody.
    byId('deals').innerHTML = '<table><thead><tr><th>№</th><th>Контрагент</th><th>Договор</th><th>Сумма</th><th>Подозрительная</th>' +
        '<th>Комментарий</th><th>Документы</th><th>Анализ контрагента</th></tr></thead><tbody>' + rows + '</tbody></table>';
}

function reportHead(title) {
    var debtor = model.Должник || {}, court = model.Суд || {}, bankruptcy = model.ДелоОБанкротстве || {};
    var manager = model.АУ || {}, period = model.ПериодИсследования || {}, place = model[PLACE_AND_DATE] || {};
    var rows = [['Должник', debtor.Наименование], ['ИНН', debtor.ИНН], ['ОКПО', debtor.ОКПО], ['Адрес', debtor.Адрес],
        ['Арбитражный суд', court.Наименование], ['Номер дела', bankruptcy.Номер], ['Арбитражный управляющий', manager.Имя],
        ['Период исследования', (period.Начало || '') + ' – ' + (period.Конец || '')],
        ['Место составления', place.Место], ['Дата составления', place.Дата]];
    var h = '<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>' + title +
        '</title><style>' + STYLE + '</style></head><body><p class="title">' + title + '</p><table>';
    for (var i = 0; i < rows.length; i++) if (rows[i][1]) h += '<tr><td>' + rows[i][0] + '</td><td>' + esc(rows[i][1]) + '</td></tr>';
    return h + '</table>';
}

// The deals report (GenerateDealsReport); the writers put the pictures gmat.png and prirost.png of
// css/images in place of <img id="gma" /> and <img id="prirost" />.
function dealsReport() {
    var h = reportHead('Заключение о сделках должника'), periods = model.ЕдиничныйПериод || [], i, k;
    if (periods.length) {
        h += '<h1>Динамика коэффициентов платежеспособности</h1><table><tr><th>Отчетная дата</th>';
        for (k = 0; k < RATIOS.length; k++) h += '<th>' + RATIOS[k][1] + ' (прирост, %)</th>';
        h += '</tr>';
        for (i = 0; i < periods.length; i++) {
            h += '<tr><td>' + esc(periods[i].ОтчетнаяДата) + '</td>';
            for (k = 0; k < RATIOS.length; k++) {
                var v = periods[i][RATIOS[k][0]], prev = i > 0 ? periods[i - 1][RATIOS[k][0]] : 0;
                h += '<td class="num">' + fmt(v) + (i > 0 && prev ? ' (' + fmt((v - prev) / Math.abs(prev) * 100) + ')' : '') + '</td>';
            }
            h += '</tr>';
        }
        h += '<tr><td>Средний темп изменения, %</td>';
        for (k = 0; k < RATIOS.length; k++) {
            var first = periods[0][RATIOS[k][0]], last = periods[periods.length - 1][RATIOS[k][0]];
            h += '<td class="num">' + (periods.length > 1 && first > 0 && last > 0 ?
                fmt((Math.pow(last / first, 1 / (periods.length - 1)) - 1) * 100) : '') + '</td>';
        }
        h += '</tr></table><p>Прирост к предыдущему периоду:</p><p><img id="prirost" /></p>' +
            '<p>Средний темп изменения за период исследования:</p><p><img id="gma" /></p>';
    }
    var list = deals(), total = 0, suspiciousTotal = 0, suspicious = [];
    h += '<h1>Сделки должника</h1><table><tr><th>№</th><th>Контрагент</th><th>ИНН</th><th>Договор</th><th>Сумма</th>' +
        '<th>Подозрительная</th><th>Комментарий</th></tr>';
    for (i = 0; i < list.length; i++) {
        var party = list[i].Контрагент || {}, contract = list[i].Договор || {};
        total += amount(contract.Сумма);
        if (list[i].Подозрительная) { suspicious.push(i); suspiciousTotal += amount(contract.Сумма); }
        h += '<tr><td>' + (i + 1) + '</td><td>' + esc(party.Наименование) + '</td><td>' + esc(party.Инн) + '</td><td>№ ' +
            esc(contract.Номер) + (contract.Дата ? ' от ' + esc(contract.Дата) : '') + ' ' + esc(contract.Предмет) +
            '</td><td class="num">' + esc(contract.Сумма) + '</td><td>' + (list[i].Подозрительная ? 'да' : 'нет') + '</td><td>' +
            esc(list[i].КраткийКоммент) + '</td></tr>';
    }
    h += '</table><p>Всего сделок: ' + list.length + ' на сумму ' + fmt(total) + '; из них подозрительных: ' +
        suspicious.length + ' на сумму ' + fmt(suspiciousTotal) + '.</p>';
    if (suspicious.length) {
        h += '<h1>Подозрительные сделки</h1>';
        for (i = 0; i < suspicious.length; i++) {
            var deal = list[suspicious[i]], docs = deal.ПрилагаемыеДокументы || [], names = [];
            for (k = 0; k < docs.length; k++) names.push(docs[k].ОписаниеДокумента || docs[k].ПутьДоДокумента);
            h += '<h2>' + (suspicious[i] + 1) + '. ' + esc((deal.Контрагент || {}).Наименование) + '</h2><p>Договор № ' +
                esc((deal.Договор || {}).Номер) + ', сумма ' + esc((deal.Договор || {}).Сумма) + '</p>' +
                (deal.ПодробныйАнализ ? '<p>' + esc(deal.ПодробныйАнализ) + '</p>' : '') +
                (names.length ? '<p>Прилагаемые документы: ' + esc(names.join('; ')) + '</p>' : '');
        }
    }
    h += '<h1>Выводы</h1><p>' + esc((model.ПризнакиПред || {}).val) + '</p><p>' + esc((model.ПризнакиФикт || {}).val) + '</p>';
    return h + '</body></html>';
}

// The counterparty report (GenerateAnalysisCounterpartysReport): one row per counterparty (by INN).
function counterpartiesReport() {
    var list = deals(), parties = [], byKey = {}, i;
    for (i = 0; i < list.length; i++) {
        var party = list[i].Контрагент || {}, key = party.Инн || party.Наименование;
        if (!byKey[key]) { byKey[key] = { party: party, count: 0, suspicious: 0 }; parties.push(byKey[key]); }
        byKey[key].count++;
        if (list[i].Подозрительная) byKey[key].suspicious++;
        if (party.Анализ) byKey[key].party = party;
    }
    var h = reportHead('Анализ контрагентов должника') + '<h1>Контрагенты</h1><table><tr><th>№</th><th>Контрагент</th><th>ИНН</th>' +
        '<th>ОКВЭД</th><th>Договоров</th><th>Подозрительных</th><th>Аффилированный</th><th>Недобросовестный</th></tr>';
    var summaries = '';
    for (i = 0; i < parties.length; i++) {
        var p = parties[i].party, a = p.Анализ;
        h += '<tr><td>' + (i + 1) + '</td><td>' + esc(p.Наименование) + '</td><td>' + esc(p.Инн) + '</td><td>' +
            (a ? esc(a.ОКВЭД) + ' ' + esc(a.РасшифровкаОКВЭД) : '') + '</td><td class="num">' + parties[i].count +
            '</td><td class="num">' + parties[i].suspicious + '</td><td>' + (a ? (a.Аффилированный ? 'да' : 'нет') : 'не проверен') +
            '</td><td>' + (a ? (a.Недобросовестный ? 'да' : 'нет') : 'не проверен') + '</td></tr>';
        if (a) {
            var lines = summaryLines(a);
            summaries += '<h2>' + esc(p.Наименование) + ', ИНН ' + esc(p.Инн) + '</h2>';
            for (var k = 0; k < lines.length; k++) summaries += '<p>' + esc(lines[k]) + '</p>';
        }
    }
    h += '</table>' + (summaries ? '<h1>Аналитическое резюме</h1>' + summaries : '');
    return h + '</body></html>';
}

function addDeal() {
    var name = byId('new-name').value, sum = byId('new-sum').value;
    // Deals without a counterparty or an amount are dropped when saved (BankrupsyJsonFabric.DeleteEmptyDeals).
    if (!name || !sum) { status('Укажите контрагента и сумму сделки.'); return; }
    deals().push({
        Контрагент: { Наименование: name, Адрес: '', Инн: byId('new-inn').value, ОГРН: '', Поставщик: false, Потребитель: false, ЯвляетсяБанком: false, Анализ: null },
        Договор: { Номер: byId('new-number').value, Название: '', Дата: byId('new-date').value, Сумма: sum, Предмет: byId('new-subject').value },
        КраткийКоммент: '', ПрилагаемыеДокументы: [], Подозрительная: false, ПодробныйАнализ: '', Исполнение: [],
        Приходящие: byId('new-incoming').checked
    });
    var inputs = ['new-name', 'new-inn', 'new-number', 'new-date', 'new-sum', 'new-subject'];
    for (var i = 0; i < inputs.length; i++) byId(inputs[i]).value = '';
    save();
    render();
}

function act(name, target) {
    var list = deals(), deal = list[Number(target.getAttribute('data-i'))], result, i;
    switch (name) {
        case 'suspicious':
            deal.Подозрительная = target.checked;
            save();
            render();
            break;
        case 'comment':
            deal.КраткийКоммент = target.value;
            save();
            break;
        case 'add-doc':
            result = JSON.parse(ext.AddDocumentDeal());
            if (result.ПутьДоДокумента) {
                (deal.ПрилагаемыеДокументы || (deal.ПрилагаемыеДокументы = [])).push(result);
                save();
                render();
            }
            break;
        case 'open-doc':
            ext.OpenDocumentDeal(deal.ПрилагаемыеДокументы[Number(target.getAttribute('data-j'))].ПутьДоДокумента);
            break;
        case 'check':
            result = JSON.parse(ext[ANALYSE_ONE](JSON.stringify(deal.Контрагент), JSON.stringify(list)));
            for (i = 0; i < list.length; i++) {
                if (list[i].Контрагент && list[i].Контрагент.Инн === deal.Контрагент.Инн) list[i].Контрагент.Анализ = result;
            }
            save();
            render();
            break;
        case 'check-all':
            result = JSON.parse(ext[ANALYSE_ALL](JSON.stringify(list)));
            model.Сделки = result.Сделки || list;
            save();
            render();
            status('Аффилированных контрагентов: ' + result.КоличествоКонтрагентов + ', сделок с ними: ' + result.КоличествоСделок + '.');
            break;
        case 'import':
            // The import view has already appended these deals to the stored model; the page adds them too,
            // so that its own saves keep them.
            result = ext.ImportFromBankStatements();
            if (result) {
                result = JSON.parse(result) || [];
                for (i = 0; i < result.length; i++) list.push(result[i]);
                save();
                render();
                status('Импортировано сделок: ' + result.length + '.');
            }
            break;
        case 'report-deals':
            ext.GenerateDealsReport(dealsReport());
            break;
        case 'report-counterparties':
            ext.GenerateAnalysisCounterpartysReport(counterpartiesReport());
            break;
        case 'export':
            ext.DatamartExportDeals(JSON.stringify(list));
            break;
        case 'add':
            addDeal();
            break;
    }
}

function handle(e, onChange) {
    var target = e.target || e.srcElement, name = target.getAttribute && target.getAttribute('data-act');
    if (!name || (name === 'comment') !== onChange) return;
    if (target.tagName === 'A') e.preventDefault();
    try {
        act(name, target);
    } catch (err) {
        status('Ошибка: ' + (err.message || err));
        ext.Trace('index-fa.html: ' + (err.message || err));
    }
}

document.addEventListener('click', function (e) { handle(e, false); }, false);
document.addEventListener('change', function (e) { handle(e, true); }, false);
render();
